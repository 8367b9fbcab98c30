/*
 * Talks to the registration server about the newsletter double opt-in. IsUserInNewsletter asks
 * with a GET whether an address is confirmed, and SendActivationLink posts the user's data to
 * request the opt-in link. Each method checks its inputs, builds a dictionary of form values and
 * sends it through the shared endpoint. It then translates the numeric response code into its own
 * status enum and logs a warning for any code it does not list. The endpoint and log are the only
 * state the two methods share.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using AbLog.Commons.Interfaces;
using AlbeLix.Helper;
using AlbeLix.Models;
using AlbeLix.Models.Remote.Enums;
using AlbeLix.Models.Remote.Interfaces;
using AlbeLix.Models.Remote.Models;
using PrinoTia.Model.Models;
using PrinoTia.Model.Registration.Remote.Enums;
using PrinoTia.Model.Registration.Remote.Interfaces;
using PrinoTia.Model.Registration.Remote.Models;

namespace PrinoTia.Model.Registration.Remote
{
    /// <summary>
    /// Asks the registration server whether an address has confirmed the newsletter and requests the
    /// double opt-in link. The HTTP status code of each answer gives the status.
    /// </summary>
    public class RemoteRegistrationService : IRemoteRegistrationService
    {
        private readonly IRemoteEndpoint<RemoteEndpointResponse> _remoteRegistrationEndpoint;
        private readonly IAbLog _log;

        private readonly string _routeNewsletterStatus = @"newsletter/status";
        private readonly string _routeActivationLink = @"newsletter/activationlink";

        public RemoteRegistrationService(IRemoteEndpoint<RemoteEndpointResponse> remoteRegistrationEndpoint, IAbLog log)
        {
            Guard.ThrowIfNull(remoteRegistrationEndpoint, nameof(remoteRegistrationEndpoint));

            _remoteRegistrationEndpoint = remoteRegistrationEndpoint;
            // The log may be null; the warnings below reach it through ?. only.
            _log = log;
        }

        public async Task<IsUserInNewsletterResponse> IsUserInNewsletter(string eMail, AppInformation appInformation, CultureInfo cultureInfo, CancellationToken cancellationToken)
        {
            Guard.ThrowIfNullOrWhitespace(eMail, nameof(eMail));
            Guard.ValidateAppInformation(appInformation);
            Guard.ThrowIfNull(cultureInfo, nameof(cultureInfo));

            // appId uses the invariant culture, and culture is the culture's name such as "de-DE",
            // so the server gets the same text whatever the machine's settings.
            var values = new Dictionary<string, string>()
            {
                { "email", eMail },
                { "appId", appInformation.AppId.ToString(CultureInfo.InvariantCulture) },
                { "culture", cultureInfo.Name }
            };

            var response = await _remoteRegistrationEndpoint.Request(_log, new RemoteEndpointRequest(_routeNewsletterStatus, values), RemoteRequestType.Get);

            // Specific codes are matched before the >= 500 range, so 503 gives ServerError. A code
            // outside the list, such as 201 or 401, falls to the default, is logged and gives
            // Unknown.
            switch (response.ResponseCode)
            {
                case 200:
                    return new IsUserInNewsletterResponse(UserInNewsletterStatus.Ok);
                case 400:
                    return new IsUserInNewsletterResponse(UserInNewsletterStatus.InvalidInformation);
                case 403:
                    return new IsUserInNewsletterResponse(UserInNewsletterStatus.InvalidAccessToken);
                case 404:
                    return new IsUserInNewsletterResponse(UserInNewsletterStatus.NotInNewsletter);
                case 423:
                    return new IsUserInNewsletterResponse(UserInNewsletterStatus.EmailBlacklisted);
                case 429:
                    return new IsUserInNewsletterResponse(UserInNewsletterStatus.TooManyRequests);
                case >= 500:
                    return new IsUserInNewsletterResponse(UserInNewsletterStatus.ServerError);
                default:
                    _log?.Warn($"Newsletter check returned unexpected status code {response.ResponseCode}");
                    return new IsUserInNewsletterResponse(UserInNewsletterStatus.Unknown);
            }
        }

        public async Task<SendActivationLinkResponse> SendActivationLink(User user, AppInformation appInformation, CultureInfo cultureInfo, CancellationToken cancellationToken)
        {
            // Only the user object itself is checked; its null fields are sent as empty strings
            // below.
            Guard.ThrowIfNull(user, nameof(user));
            Guard.ValidateAppInformation(appInformation);
            Guard.ThrowIfNull(cultureInfo, nameof(cultureInfo));

            var values = new Dictionary<string, string>()
            {
                { "email", user.Email ?? string.Empty },
                { "firstName", user.FirstName ?? string.Empty },
                { "lastName", user.LastName ?? string.Empty },
                { "userId", user.AbUserId ?? string.Empty },
                { "appId", appInformation.AppId.ToString(CultureInfo.InvariantCulture) },
                { "version", appInformation.Version.ToString(CultureInfo.InvariantCulture) },
                { "promoTag", appInformation.PromoTag ?? string.Empty },
                { "culture", cultureInfo.Name }
            };

            // Unlike the status check, this request is a POST.
            var response = await _remoteRegistrationEndpoint.Request(_log, new RemoteEndpointRequest(_routeActivationLink, values), RemoteRequestType.Post);

            switch (response.ResponseCode)
            {
                // Only 201 counts as success; a 200 falls to the default. The email is read only
                // when Data holds a JSON object with an "email" property. Empty Data, another JSON
                // value or a missing property leave it null, and text that is not JSON makes
                // JsonNode.Parse throw out of the method.
                case 201:
                    // The server answers with the address as it stored it.
                    var userEmail = (string.IsNullOrWhiteSpace(response.Data) ? null : JsonNode.Parse(response.Data) as JsonObject)?["email"]?.GetValue<string>();
                    // Only this branch carries an address; every other status returns null.
                    return new SendActivationLinkResponse(ActivationLinkStatus.Created, userEmail);
                case 400:
                    return new SendActivationLinkResponse(ActivationLinkStatus.InvalidInformation, null);
                case 403:
                    return new SendActivationLinkResponse(ActivationLinkStatus.InvalidAccessToken, null);
                case 429:
                    return new SendActivationLinkResponse(ActivationLinkStatus.TooManyRequests, null);
                // There is no 404 or 423 case here, unlike the newsletter check, so those codes
                // end as Unknown.
                case >= 500:
                    return new SendActivationLinkResponse(ActivationLinkStatus.ServerError, null);
                default:
                    _log?.Warn($"Activation link request returned unexpected status code {response.ResponseCode}");
                    return new SendActivationLinkResponse(ActivationLinkStatus.Unknown, null);
            }
        }
    }
}
