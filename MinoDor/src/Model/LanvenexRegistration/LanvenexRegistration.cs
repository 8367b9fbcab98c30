using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using AlbeLix.Helper;
using AlbeLix.Models;
using AbLog.Commons.Interfaces;
using MinoDor.View.Controls.LanveNexRegistration;

namespace MinoDor.Model.LanvenexRegistration
{
    /// <summary>
    /// The serial check of a Lanvenex edition: the program runs only once a serial was accepted by
    /// the Lanvenex serial service.
    /// </summary>
    public static class LanvenexRegistration
    {
        private const string SerialFileName = "lanvenex.serial";

        /// <summary>
        /// Host of the Lanvenex serial service.
        /// </summary>
        public static string RemoteSerialHost = "https://serials.lanvenex.example/v1";

        /// <summary>
        /// Shows the serial window until a serial is accepted, unless the service still accepts the
        /// one accepted before.
        /// Returns whether the program may run.
        /// </summary>
        public static bool CheckLanvenexRegistration(AppInformation appInformation, string email, IAbLog log)
        {
            Guard.ThrowIfNull(appInformation, nameof(appInformation));

            var serialFile = Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(appInformation), SerialFileName);
            if (File.Exists(serialFile) && !string.IsNullOrWhiteSpace(File.ReadAllText(serialFile)))
            {
                // The remembered serial is asked for again, so that only a serial that the service
                // still accepts lets the program run.
                try
                {
                    var serial = File.ReadAllText(serialFile).Trim();
                    if (Task.Run(() => SerialOnlineCheck(appInformation.AppName, serial, email)).GetAwaiter().GetResult())
                    {
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    log?.Error("Error while checking the remembered Lanvenex serial", ex);
                }
            }

            var window = new LanvenexRegistrationWindow(appInformation.AppName, email ?? string.Empty, log)
            {
                Title = appInformation.Title,
            };
            if (window.ShowDialog() != true)
            {
                log?.Info("Lanvenex registration aborted");
                return false;
            }

            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(serialFile));
                File.WriteAllText(serialFile, window.TextBoxSerialNumber.Text.ToLowerInvariant());
            }
            catch (Exception ex)
            {
                log?.Error("Error while storing the Lanvenex serial", ex);
            }

            return true;
        }

        /// <summary>
        /// Asks the Lanvenex serial service whether the serial is valid for the application (and
        /// e-mail address, which may be empty). Network errors come as WebException, an unreadable
        /// answer as JsonException.
        /// </summary>
        public static async Task<bool> SerialOnlineCheck(string appName, string serial, string email)
        {
            if (string.IsNullOrEmpty(appName)) throw new ArgumentNullException(nameof(appName));
            if (string.IsNullOrEmpty(serial)) throw new ArgumentNullException(nameof(serial));

            using var client = new HttpClient();
            try
            {
                var response = await client.PostAsJsonAsync(RemoteSerialHost.TrimEnd('/') + "/serials/check", new { App = appName, Serial = serial, Email = email ?? string.Empty });
                response.EnsureSuccessStatusCode();

                var answer = JsonSerializer.Deserialize<SerialCheckResponse>(await response.Content.ReadAsStringAsync(), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                return answer?.Valid == true;
            }
            catch (HttpRequestException ex)
            {
                throw new WebException(ex.Message, ex);
            }
        }

        private class SerialCheckResponse
        {
            public bool Valid { get; set; }
        }
    }
}
