using AccountAlarm.TranslationApi;
using AlbeLix.Extensions.System.Threading.Tasks;
using AbLog.Commons.Interfaces;
using HackCheck.Model;
using HackCheck.ViewModel.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;

namespace HackCheck.Helper
{
    /// <summary>
    /// Helper-Methods Class
    /// </summary>
    public static class GeneralHelper
    {
        /// <summary>
        /// Check if the string is a valid email or a valid telephone number
        /// </summary>
        /// <param name="value">The string that should be checked</param>
        /// <returns></returns>
        public static AccountType IsEmailOrTelephoneNumber(String value)
        {
            //Check if the email is valid. If it is not, it has to be a telephone number, because otherwise it would have been rejected earlier
            if (!IsValidEmail(value))
            {
                return AccountType.Telephone;
            }
            return AccountType.Email;
        }

        /// <summary>
        /// Remove the HTML that many of the responses from the API call contain
        /// </summary>
        /// <param name="input">The HTML string that should be cleared</param>
        /// <returns></returns>
        public static string StripHtml(string input)
        {
            // The lazy ".*?" removes each tag on its own; a greedy pattern would also drop the
            // text between the first '<' and the last '>'. A tag spread over several lines stays,
            // because '.' does not match a newline.
            input = Regex.Replace(input, "<.*?>", String.Empty);
            //Additional step for many of the translated breaches
            return Regex.Replace(input, "&quot;", String.Empty);
        }

        /// <summary>
        /// Checks if the email is an actual email
        /// </summary>
        /// <param name="email">The email that should be checked</param>
        /// <returns></returns>
        public static bool IsValidEmail(string email)
        {
            //The email checker needs all those characters
            if (email.Contains("@") && email.Contains("."))
            {
                try
                {
                    MailAddress m = new MailAddress(email);
                    return m.Address == email;
                }
                catch
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Check if a mobile number is valid
        /// The api only accepts telephone numbers in the following form: [country code][number] so the minimum number of symbols is 8 (Either four or five characters for the country code, three for the operator and at least four for the number itself)
        /// </summary>
        /// <param name="number">The telephone number that is validated</param>
        /// <returns></returns>
        public static bool IsValidTelephoneNumber(string number)
        {
            try
            {
                // Only digits count, so "+49 170 1234" becomes "491701234" (9 digits) and is
                // valid. At least 8 digits are needed. A null input throws inside the try and
                // gives false.
                return number.RemoveNonNumeric().Length > 7;
            }
            catch 
            {
                return false;
            }
        }

        /// <summary>
        /// Transfer the ignore-states from the settings object to the breach objects. 
        /// </summary>
        /// <param name="breachViewModels">All the breach models object</param>
        /// <param name="mailViewModel">The view model that the breaches are checked for</param>
        /// <returns></returns>
        public static List<BreachViewModel> TransferIgnoreValues(List<BreachViewModel> breachViewModels, MailViewModel mailViewModel)
        {
            // Stored hashes must come from BreachViewModel.GetHashCode computed the same way.
            // Hashes with no matching breach are skipped, and only the first match is flagged.
            // Flags that are already true are never cleared. The list is changed in place and
            // returned as is.
            foreach (int hash in mailViewModel.IgnoredBreaches)
            {
                BreachViewModel? breached = breachViewModels.FirstOrDefault(x => x.GetHashCode() == hash);
                if (breached != null)
                {
                    breached.IgnoreBreach = true;
                }
            }
            return breachViewModels;
        }

        /// <summary>
        /// Transfer the resolve-states from the settings object to the breach objects. 
        /// </summary>
        /// <param name="breachViewModels">All the breach models object</param>
        /// <param name="mailViewModel">The view model that the breaches are checked for</param>
        /// <returns></returns>
        public static List<BreachViewModel> TransferResolvedValues(List<BreachViewModel> breachViewModels, MailViewModel mailViewModel)
        {
            //Use hashset for more efficient lookups/containment checks
            HashSet<int> resolvedHashes = new HashSet<int>(mailViewModel.ResolvedBreaches);
            
            // Unlike the ignore transfer, this overwrites every breach, so any breach not in the
            // set ends up false.
            breachViewModels.ForEach(bvm => bvm.ResolveBreach = resolvedHashes.Contains(bvm.GetHashCode()));
            return breachViewModels;
        }

        /// <summary>
        /// Returns the hashvalue of a provided input.
        /// This is in this class, because it is using a library (System.Security.Cryptography) that came already included with .net core, so no additional packages are needed
        /// </summary>
        /// <param name="input">The input that will have its hash computed</param>
        /// <returns></returns>
        public static string GetPasswordHash(string input)
        {
            // SHA-1 over the UTF-8 bytes. "X2" gives uppercase hex, so the 20-byte hash becomes a
            // 40-character string.
            using var sha = new SHA1Managed();
            var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(input));

            StringBuilder sb = new StringBuilder(hash.Length * 2);
            foreach (byte actByte in hash)
            {
                sb.Append(actByte.ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Make a hashcode for a given moile (Has to be done this way because integers for the ids are not unique)
        /// </summary>
        /// <param name="mail">The maiul that should be ashed</param>
        /// <returns></returns>
        public static string GetHashCode(string mail)
        {
            // The settings ID is prefixed, so the same mail gives a different value under a
            // different ID. The sign is dropped, so -123 and 123 both give "123". The hash stays
            // the same across runs, so a code mailed before a restart still matches.
            int hashCode = GetStableHashCode(App.Settings.ID + mail);
            if (hashCode < 0)
            {
                hashCode *= -1;
            }
            return hashCode.ToString();
        }

        /// <summary>
        /// A hash of the text that, unlike string.GetHashCode, is the same in every run: the first
        /// four bytes of its SHA-256.
        /// </summary>
        public static int GetStableHashCode(string value)
        {
            return BitConverter.ToInt32(SHA256.HashData(Encoding.UTF8.GetBytes(value)), 0);
        }

        /// <summary>
        /// Extension method to make adding a range 
        /// This is on a separate line, since it is just an extension method and not a helper method
        /// </summary>
        /// <typeparam name="T">Generic List Type</typeparam>
        /// <param name="collection">The collection the items shoul be added too</param>
        /// <param name="range">The range that the items should be added from</param>
        /// <exception cref="ArgumentNullException">Throws exception if either collection or range are null</exception>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> range)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }

            if (range == null)
            {
                throw new ArgumentNullException("range");
            }

            // Lists use their own AddRange. Other collections get one Add per item. The range is
            // enumerated once in either case.
            List<T>? list = collection as List<T>;
            if (list != null)
            {
                list.AddRange(range);
            }
            else
            {
                foreach (T item in range)
                {
                    collection.Add(item);
                }
            }
        }

        /// <summary>
        /// Remove all non numeric symbols from a string
        /// This is on a separate line, since it is just an extension method and not a helper method
        /// </summary>
        /// <param name="phone">The string that should be cleared</param>

        public static string RemoveNonNumeric(this string phone)
        {
            // "+49 (0) 170-12" becomes "49017012".
            return Regex.Replace(phone, "[^0-9]+", string.Empty);
        }

        /// <summary>
        /// Fire-and-forget: this returns before any translation is done, and exceptions only reach
        /// the log. Descriptions are translated one at a time, in list order.
        /// </summary>
        public static void TranslateBreaches(IAbLog? log, List<BreachViewModel> breaches, MailViewModel mailViewModel)
        {
            //Run in a separate task, becauase the app nedss to update the UI faster than the thread will be finished
            Task.Factory.StartNew(async () =>
            {
                for (int i = 0; i < breaches.Count; i++)
                {
                    var translation = await TranslationApiAccess.Instance.GetTranslation(GeneralHelper.StripHtml(breaches[i].Description));
                    log?.Info($"Got the translation for {mailViewModel.Email}({i})");
                    if (mailViewModel.Breaches.Count > 0)
                    {
                        //Take the values from the loaded breaches (Ignore status)
                        bool loaded = false;
                        for (int j = 0; j < mailViewModel.Breaches.Count; j++)
                        {
                            if (mailViewModel.Breaches[j].GetHashCode() == breaches[i].GetHashCode())
                            {
                                loaded = true;
                                breaches[i].IgnoreBreach = mailViewModel.Breaches[j].IgnoreBreach;
                            }
                        }
                        //If there is a new breach, only the new ones are getting added to the recently cached ones shown in the UI
                        if (!loaded)
                        {
                            mailViewModel.AddBreach(breaches[i]);
                        }
                    }

                    // Set after the merge, so a breach appended above gets its translation through
                    // the same object.
                    breaches[i].TranslatedDescription = translation;
                }
            }).Unwrap().LogExceptions(log);
        }
    }
}
