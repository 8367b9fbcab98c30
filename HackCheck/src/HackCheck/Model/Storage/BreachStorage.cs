/*
 * Container for a list of breach records, starting out as an empty list.
 */
using HackCheck.Model.HaveIBeenPwned;
using System.Collections.Generic;

namespace HackCheck.Model.Storage
{
    public class BreachStorage
    {
        public List<HaveIBeenPwnedDtoV2> Breaches { get; set; } = new List<HaveIBeenPwnedDtoV2>();
    }
}
