/*
 * Parameter for the license screen that adds the remaining days and a Price property marked
 * obsolete in favour of OverridePrice.
 */
using MinoDor.Model.Interfaces;
using System;

namespace MinoDor.Model.LicenseScreen
{
    public class LicenseScreenParameter : ScreenParameterBase, IPriceInformation
    {
        public int DaysLeft { get; set; }

        [Obsolete("Price property is obsolete. Please use OverridePrice property instead.")]
        public double Price { get; set; }
    }
}
