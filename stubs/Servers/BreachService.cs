// Stand-in for the breach database that HackCheck's HaveIBeenPwnedApi calls: the breaches of an
// account, all breaches, and the password ranges. It answers from the data file Data/breaches.json
// (the breaches and the accounts found in each) and from Data/passwords.txt (leaked passwords, one a
// line; a password counts as often as it is listed), whose SHA-1 hashes it computes.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Servers
{
    /// <summary>
    /// Maps the breach database's routes: GET breachedaccount/{account}, GET breaches and GET range/{prefix}.
    /// </summary>
    public static class BreachService
    {
        private static readonly string _dataFolder = Path.Combine(AppContext.BaseDirectory, "Data");

        public static void Map(WebApplication app)
        {
            // The breaches that list the account (an e-mail address, or a phone number as
            // [country code][number], digits only); 404 when there are none.
            app.MapGet("/breachedaccount/{account}", (string account) =>
            {
                var breaches = LoadBreaches()
                    .Where(b => b["Accounts"].AsArray().Any(a => string.Equals(a.GetValue<string>(), account, StringComparison.OrdinalIgnoreCase)))
                    .Select(WithoutAccounts)
                    .ToList();

                return breaches.Count == 0
                    ? Results.NotFound()
                    : Results.Text(new JsonArray(breaches.ToArray()).ToJsonString(), "application/json");
            });

            app.MapGet("/breaches", () =>
                Results.Text(new JsonArray(LoadBreaches().Select(WithoutAccounts).ToArray()).ToJsonString(), "application/json"));

            // "SUFFIX:COUNT" lines of the leaked passwords whose SHA-1 starts with the five hex digits.
            app.MapGet("/range/{prefix}", (string prefix) =>
            {
                if (!Regex.IsMatch(prefix, "^[0-9A-Fa-f]{5}$"))
                    return Results.BadRequest();

                var lines = File.ReadLines(Path.Combine(_dataFolder, "passwords.txt"))
                    .Where(p => p.Length > 0)
                    .Select(p => Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(p))))
                    .Where(h => h.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    .GroupBy(h => h)
                    .Select(g => $"{g.Key.Substring(5)}:{g.Count()}");

                return Results.Text(string.Join("\r\n", lines), "text/plain");
            });
        }

        private static List<JsonNode> LoadBreaches()
        {
            var json = JsonNode.Parse(File.ReadAllText(Path.Combine(_dataFolder, "breaches.json")));
            return json["breaches"].AsArray().ToList();
        }

        private static JsonNode WithoutAccounts(JsonNode breach)
        {
            var copy = breach.DeepClone().AsObject();
            copy.Remove("Accounts");
            return copy;
        }
    }
}
