/*
 * Translates text by posting it as a form field to a remote service and reading the translated
 * text out of the JSON reply. The host can be changed through the public static
 * RemoteTranslationHost. The meta status inside the reply decides the outcome: 200 with no error
 * message returns the text, and 401 or 501 throws. Any other status still returns whatever
 * data.translatedText holds. Callers reach it through the lazily created Instance.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using HackCheck.Model.Translation;
using System.Security.Authentication;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace AccountAlarm.TranslationApi
{
    public class TranslationApiAccess
    {
        private static TranslationApiAccess instance;
        public static string RemoteTranslationHost = "https://translations.example";
        /// <summary>
        /// The URL is rebuilt on every read, so a change to RemoteTranslationHost applies from the
        /// next request on.
        /// </summary>
        private string uri => RemoteTranslationHost + "/translate?access_token=YOUR_ACCESS_TOKEN";
        private TranslationApiAccess()
        {
        }
        public static TranslationApiAccess Instance
        {
            get
            {
                // No lock is taken here, so two threads may each build an instance; the class has
                // no instance fields.
                if (instance == null)
                {
                    instance = new TranslationApiAccess();
                }
                return instance;
            }
        }

        public async Task<string> GetTranslation(string input)
        {
            try
            {
                using HttpClient httpClient = new HttpClient();

                using var content = new FormUrlEncodedContent(new[]
                {
                new KeyValuePair<string,string>("text", input),
                });
                using HttpResponseMessage response = await httpClient.PostAsync(uri, content);

                // The HTTP status code is never checked; only the status inside the JSON body
                // decides the outcome.
                var translationResponse = await response.Content.ReadAsStringAsync();
                var translation = JsonConvert.DeserializeObject<TranslationModel>(translationResponse);
                
                if (translation.meta.status == 200 && translation.meta.errorMessage == null) 
                {
                    return translation.data.translatedText;

                }
                if (translation.meta.status == 401)
                {
                    throw new AuthenticationException();
                }
                if (translation.meta.status == 501)
                {
                    throw new NotImplementedException("The service is not implemented");
                }

                // Reached for any other status, or for 200 with an error message set. If data is
                // missing, this throws NullReferenceException.
                return translation.data.translatedText;
            }
            catch (Exception ex)
            {
                // Every exception, including the ones thrown above, reaches the caller through
                // this rethrow.
                throw ex;
            }

        }
    }
}
