/*
 * Sends an invitation request carrying a user's email address and a code to a fixed endpoint as a
 * URL-encoded form POST. The request goes through a single shared instance that is created on
 * first use. Callers read Instance and await RequestAccessCode. The instance holds no state, so
 * every call is independent of the others.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace AccountAlarm.TranslationApi
{
    public class LanvenexInvitationApi
    {
        private const string Uri = "https://invitations.example/invite.php";

        private static LanvenexInvitationApi _instance;
        public static LanvenexInvitationApi Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists; the inner check stops
                // two threads that both saw null from each creating an instance.
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new LanvenexInvitationApi();
                        }
                    }
                }

                return _instance;
            }
        }
        /// <summary>
        /// As a static readonly field, _lock is set during type initialization, before Instance can
        /// run, so the lock target is never null.
        /// </summary>
        private static readonly object _lock = new object();

        /// <summary>
        /// The returned task fails when the server can't be reached or answers with an error status.
        /// </summary>
        public async Task RequestAccessCode(string usermail, string code)
        {
            using var client = new HttpClient();
            // Alongside the caller's address and code, the form always carries fixed app, language
            // and sender fields.
            using var content = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("app", "accountalarm"),
                new KeyValuePair<string, string>("lang", "de"),
                new KeyValuePair<string, string>("invite_from_name", "Obrotia"),
                new KeyValuePair<string, string>("invite_to_email", usermail),
                new KeyValuePair<string, string>("code", code)
            });
            using var response = await client.PostAsync(Uri, content);
            // Only the status code is checked; the response body is never read.
            response.EnsureSuccessStatusCode();
        }

    }
}
