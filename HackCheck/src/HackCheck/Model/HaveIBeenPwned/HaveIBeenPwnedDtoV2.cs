using System;
using System.Collections.Generic;

namespace HackCheck.Model.HaveIBeenPwned
{
    /// <summary>
    /// One breach as the breach database answers it; kept in the breach and global storage.
    /// </summary>
    public class HaveIBeenPwnedDtoV2
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public string Domain { get; set; }
        public DateTime BreachDate { get; set; }
        public long PwnCount { get; set; }

        /// <summary>
        /// English, with HTML.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The names of the leaked data, grouped by DataCategoryHelper.
        /// </summary>
        public List<string> DataClasses { get; set; } = new List<string>();
    }
}
