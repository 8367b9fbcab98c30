/*
 * Holds the most recent global breach list together with the date and title of the latest breach.
 */
using HackCheck.Model.HaveIBeenPwned;
using System;
using System.Collections.Generic;

namespace HackCheck.Model.Storage
{
    public class GlobalStorage
    {
        public IEnumerable<HaveIBeenPwnedDtoV2> LastGlobalBreaches { get; set; }
        public DateTime LastBreachDate { get; set; }
        public string LastBreachTitle { get; set; }
    }
}
