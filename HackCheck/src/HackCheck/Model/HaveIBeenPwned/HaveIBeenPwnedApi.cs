using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace HackCheck.Model.HaveIBeenPwned
{
    /// <summary>
    /// Client of the breach database: the breaches of an account, all breaches and the password
    /// ranges. Only the first five hex digits of a password's SHA-1 hash leave the machine.
    /// </summary>
    public static class HaveIBeenPwnedApi
    {
        public static string RemoteBreachHost = "https://breaches.example/v3";

        private static readonly HttpClient _client = new HttpClient();

        private static readonly JsonSerializerOptions _serializerOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

        /// <summary>
        /// The breaches of an e-mail address or of a phone number ([country code][number]); empty
        /// when the database knows none. Throws when the database can't be reached.
        /// </summary>
        public static async Task<List<HaveIBeenPwnedDtoV2>> GetBreachesForAccount(string account)
        {
            var response = await _client.GetAsync($"{RemoteBreachHost}/breachedaccount/{Uri.EscapeDataString(account)}");
            // The database answers 404 for an account that is in no breach.
            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                return new List<HaveIBeenPwnedDtoV2>();
            }
            response.EnsureSuccessStatusCode();
            return JsonSerializer.Deserialize<List<HaveIBeenPwnedDtoV2>>(await response.Content.ReadAsStringAsync(), _serializerOptions);
        }

        /// <summary>
        /// Every breach the database holds.
        /// </summary>
        public static async Task<List<HaveIBeenPwnedDtoV2>> GetAllBreaches()
        {
            return JsonSerializer.Deserialize<List<HaveIBeenPwnedDtoV2>>(await _client.GetStringAsync($"{RemoteBreachHost}/breaches"), _serializerOptions);
        }

        /// <summary>
        /// The "SUFFIX:COUNT" lines of the leaked passwords whose hash starts with the given five
        /// hex digits. Throws when the database can't be reached.
        /// </summary>
        public static IEnumerable<string> GetPasswordsForHash(string hashPrefix)
        {
            var range = _client.GetStringAsync($"{RemoteBreachHost}/range/{hashPrefix}").GetAwaiter().GetResult();
            return range.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
