/*
 * Activates or checks a licence on the licence server. Both public methods pass their route to one
 * private Request, which validates the inputs and sends them as GET values. Request then maps the
 * numeric HTTP status onto LicenseStatus, and the body onto a remaining run time and a message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using AbLog.Commons.Interfaces;
using AlbeLix.Helper;
using AlbeLix.Models;
using AlbeLix.Models.Remote.Enums;
using AlbeLix.Models.Remote.Interfaces;
using AlbeLix.Models.Remote.Models;
using PrinoTia.Model.Registration.Remote.Enums;
using PrinoTia.Model.Registration.Remote.Interfaces;
using PrinoTia.Model.Registration.Remote.Models;

namespace PrinoTia.Model.Registration.Remote
{
    /// <summary>
    /// Activates and checks licences on the licence server. The HTTP status code of the answer is
    /// the licence status; a code that names no status gives Unknown.
    /// </summary>
    public class RemoteLicenseService : IRemoteLicenseService
    {
        private readonly IRemoteEndpoint<RemoteEndpointLicenseResponse> _remoteLicenseEndpoint;
        private readonly IAbLog _log;

        private readonly string _routeActivateLicense = @"licenses/activate";
        private readonly string _routeCheckLicense = @"licenses/check";

        public RemoteLicenseService(IRemoteEndpoint<RemoteEndpointLicenseResponse> remoteLicenseEndpoint, IAbLog log)
        {
            Guard.ThrowIfNull(remoteLicenseEndpoint, nameof(remoteLicenseEndpoint));

            _remoteLicenseEndpoint = remoteLicenseEndpoint;
            // The log is not checked here; it is handed to the endpoint on every request.
            _log = log;
        }

        public Task<LicenseResponse> ActivateLicense(string license, string activation, AppInformation appInformation)
        {
            return Request(_routeActivateLicense, license, activation, appInformation);
        }

        public Task<LicenseResponse> CheckLicense(string license, string activation, AppInformation appInformation)
        {
            return Request(_routeCheckLicense, license, activation, appInformation);
        }

        private async Task<LicenseResponse> Request(string route, string license, string activation, AppInformation appInformation)
        {
            Guard.ThrowIfNullOrWhitespace(license, nameof(license));
            Guard.ThrowIfNullOrWhitespace(activation, nameof(activation));
            Guard.ValidateAppInformation(appInformation);

            // The app id is formatted with the invariant culture so its digits don't depend on the
            // user's settings, and a null promo tag is sent as an empty value.
            var values = new Dictionary<string, string>()
            {
                { "license", license },
                { "activation", activation },
                { "appId", appInformation.AppId.ToString(CultureInfo.InvariantCulture) },
                { "promoTag", appInformation.PromoTag ?? string.Empty }
            };

            var response = await _remoteLicenseEndpoint.Request(_log, new RemoteEndpointRequest(route, values), RemoteRequestType.Get);

            var statusCode = (int)response.StatusCode;
            // Enum.IsDefined accepts the int only when LicenseStatus declares a member with
            // exactly that value, so any code the enum lacks becomes Unknown rather than an
            // undeclared enum value.
            var licenseStatus = Enum.IsDefined(typeof(LicenseStatus), statusCode) ? (LicenseStatus)statusCode : LicenseStatus.Unknown;

            // A missing body gives TimeSpan.Zero and a null message; a RemainingRunTime of 90000
            // gives 25 hours.
            return new LicenseResponse(licenseStatus, TimeSpan.FromSeconds(response.Content?.RemainingRunTime ?? 0), response.Content?.Message);
        }
    }
}
