/*
 * Posts an invitation, made of a recipient mail address and code plus fixed app, language and
 * sender fields, to a remote host as form-encoded HTTP and logs the outcome. It blocks the calling
 * thread until the response arrives and catches and logs any exception, so callers get neither a
 * result nor an error.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Net;
using System.Collections.Generic;
using AbLog.Commons.Interfaces;

namespace HackCheck.Model
{
    public static class LanvenexInvitationApi
    {
        /// <summary>
        /// Public and mutable: each call appends the path to its current value, so changing it
        /// redirects all later requests.
        /// </summary>
        public static string RemoteInvitationHost = "https://recommender-api.example";

        public static void RequestAccessCode( string usermail, string code, IAbLog log )
        {
            try
            {
                log?.Info( $"Sending code ({usermail})" );
                // A new HttpClient is created on each call and disposed when the call ends.
                using HttpClient client = new HttpClient();
                using FormUrlEncodedContent content = new FormUrlEncodedContent( new Dictionary< string, string >
                {
                    { "app", "accountalarm" },
                    { "lang", "de" },
                    { "invite_from_name", "Obrotia" },
                    { "invite_to_email", usermail },
                    { "code", code }
                } );

                Task< HttpResponseMessage > response = client.PostAsync( RemoteInvitationHost + "/invite.php", content );
                // Reading Result waits synchronously for the POST; any status other than 200 OK,
                // including other 2xx codes, is logged as an error.
                if( response.Result.StatusCode != HttpStatusCode.OK )
                {
                    log?.Error( $"Error sending code ({usermail}): {response.Result.StatusCode.ToString()}" );
                }
                else
                {
                    log?.Info( $"Code sent ({usermail}): {response.Result.Content?.ToString()}" );
                }
                response.Result.Dispose();
            }
            catch ( Exception e )
            {
                log?.Error( $"Error sending code ({usermail})", e );
            }
        }
    }
}
