/*
 * Sorts Have I Been Pwned data class names into a fixed set of DataCategory groups for display. A
 * case-insensitive lookup from each known name to its category is built once on first use.
 * RetrieveDataCategories walks the given names, creates one DataCategoryViewModel per category it
 * meets and adds each name to it. It then lets each view model refresh its combined names and
 * returns them ordered by category value, highest first. Names missing from the table are placed
 * in Diverse and logged as a warning.
 */
using HackCheck.ViewModel.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace HackCheck.Model
{
    public static class DataCategoryHelper
    {
        /// <summary>
        /// Lazy defers building the table until DataClasses is first read and keeps that one
        /// result; OrdinalIgnoreCase makes "passwords" and "Passwords" the same key.
        /// </summary>
        private static readonly Lazy<Dictionary<string, DataCategory>> _dataClasses = new Lazy<Dictionary<string, DataCategory>>(() =>
        {
            var dataClasses = new Dictionary<string, DataCategory>(StringComparer.OrdinalIgnoreCase);
            AddDataClasses(dataClasses, DataCategory.Username,
            //https://haveibeenpwned.com/dataClasses
            "Usernames",
           "Instant messenger identities");
            AddDataClasses(dataClasses, DataCategory.Password,
            // https://haveibeenpwned.com/dataClasses
            "Passwords",
           "Password hints",
           "Security questions and answers",
           "Historical passwords",
           "Auth tokens");
            AddDataClasses(dataClasses, DataCategory.Email,
            // https://haveibeenpwned.com/dataClasses
            "Recovery email addresses",
           "Email addresses",
           "Email messages");
            AddDataClasses(dataClasses, DataCategory.Personal,
            // https://haveibeenpwned.com/dataClasses
            "Age groups",
           "Ages",
           "Astrological signs",
           "Beauty ratings",
           "Biometric data",
           "Dates of birth",
           "Deceased date",
           "Drinking habits",
           "Drug habits",
           "Eating habits",
           "Education levels",
           "Family members' names",
           "Family plans",
           "Family structure",
           "Fitness levels",
           "Genders",
           "Names",
           "Nicknames",
           "Occupations",
           "Parenting plans",
           "Physical attributes",
           "Passport numbers",
           "Personal descriptions",
           "Sexual orientations",
           "Social media profiles",
           "Years of birth",
           "Years of professional experience",
           "Social security numbers",
           "Relationship statuses",
           "Religions",
           "Spoken languages",
           "Smoking habits",
           "Purchasing habits",
           "Races",
           "School grades (class levels)",
           "Personal health data",
           "Personal interests",
           "Photos",
           "Phone numbers",
           "Profile photos",
           "Sexual fetishes",
           "Job titles",
           "Bios",
           "Avatars",
           "Career levels",
           "Professional skills",
           "Political views",
           "Support tickets",
           "Time zones",
           "Travel habits",
           "User statuses",
           "User website URLs",
           "Website activity",
           "Work habits",
           "Nationalities",
           "Government issued IDs",
           "Health insurance information",
           "Marital statuses",
           "Customer feedback",
           "Customer interactions",
           "Social connections",
           "Address book contacts",
           "Ethnicities",
           "Salutations",
           "Geographic locations",
           "Private messages",
           "Survey results",
           "SMS messages",
           "Browsing histories",
           "Chat logs",
           "Audio recordings",
           "Physical addresses");
            AddDataClasses(dataClasses, DataCategory.Financial,
            // https://haveibeenpwned.com/dataClasses
            "Account balances",
           "Reward program balances",
           "Bank account numbers",
           "Car ownership statuses",
           "Credit card CVV",
           "Credit cards",
           "Credit status information",
           "Financial investments",
           "Financial transactions",
           "Net worths",
           "Home loan information",
           "Home ownership statuses",
           "Income levels",
           "PINs",
           "Purchases",
           "Payment methods",
           "Utility bills",
           "Buying preferences",
           "Partial credit card data",
           "Payment histories",
           "Charitable donations",
           "Political donations",
           "Vehicle details",
           "Employers",
           "Employment statuses");
            AddDataClasses(dataClasses, DataCategory.Diverse,
            // https://haveibeenpwned.com/dataClasses
            //Diverse
            "Apps installed on devices",
            "Browser user agent details",
            "Cellular network names",
            "Device information",
            "Device usage tracking data",
            "Homepage URLs",
            "IMEI numbers",
            "IMSI numbers",
            "IP addresses",
            "MAC addresses");
            return dataClasses;
        });

        /// <summary>
        /// Reading this property is what triggers the table's construction.
        /// </summary>
        private static IReadOnlyDictionary<string, DataCategory> DataClasses => _dataClasses.Value;

        /// <summary>
        /// Adds each name under the given category. Dictionary.Add throws ArgumentException for a
        /// key already present, and that exception is caught here. A name listed twice therefore
        /// keeps the category it was first added with, and the later entry is skipped without
        /// stopping the table from being built.
        /// </summary>
        private static void AddDataClasses(Dictionary<string, DataCategory> dataClasses, DataCategory category, params string[] dataClassNames)
        {
            foreach (var dataClassName in dataClassNames)
            {
                try
                {
                    dataClasses.Add(dataClassName, category);
                }
                catch (ArgumentException) { }
            }
        }


        public static IEnumerable<DataCategoryViewModel> RetrieveDataCategories(List<string> dataClasses)
        {
            // Null and empty input both yield an empty sequence without touching the lookup table
            // or logging.
            if (dataClasses == null || !dataClasses.Any())
            {
                return Enumerable.Empty<DataCategoryViewModel>();
            }

            var result = new Dictionary<DataCategory, DataCategoryViewModel>();
            var unknownClasses = new List<string>();
            foreach (var dataClass in dataClasses)
            {
                // Example: ["passwords", "Email addresses", "Foo"] puts "passwords" under Password
                // through the case-insensitive match and "Email addresses" under Email. "Foo" goes
                // under Diverse and is also recorded for the warning below.
                if (!DataClasses.TryGetValue(dataClass, out var category))
                {
                    // collection of unknown datatypes
                    //https://haveibeenpwned.com/dataClasses
                    unknownClasses.Add(dataClass);
                    category = DataCategory.Diverse;
                }

                // Only the first name of a category creates its view model; later names of the
                // same category are appended to that instance, and each name is stored as given,
                // not in the table's spelling.
                if (!result.TryGetValue(category, out var viewModel))
                {
                    viewModel = new DataCategoryViewModel(category);
                    result[category] = viewModel;
                }

                viewModel.DataClasses.Add(dataClass);
            }

            // Runs only after every name is grouped, so each view model rebuilds its names once
            // from its complete list.
            foreach (var viewModel in result.Values)
            {
                viewModel.UpdateDataClassNames();
            }

            if (unknownClasses.Any())
            {
                // If Log is null, the warning is silently dropped; entries after the first are
                // separated by a newline and a tab.
                MinoDor.AbstractApplication.Log?.Warn("Found new data classes:\n" + string.Join("\n\t", unknownClasses));
            }

            // The order follows the enum's numeric values in reverse, not the order in which the
            // categories first appeared in the input.
            return result.Values.OrderByDescending(dc => dc.Category);
        }
    }
}
