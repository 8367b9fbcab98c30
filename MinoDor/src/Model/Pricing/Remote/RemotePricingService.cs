/*
 * Fetches product prices and active offer discounts for an application from the remote pricing
 * server and reduces each reply to a status plus typed data. InitializeService must run before
 * Instance is read. It stores a lazy factory, and the service built on first access captures the
 * log and the current RemotePricingHost in a RemotePricingEndpoint. Both public calls validate the
 * app, add a user-agent header, fill the route with the app id and send a GET. They pass the reply
 * to a parser that deserializes the JSON body and maps the HTTP code to a PriceStatus.
 */
using AlbeLix.Helper;
using AlbeLix.Models;
using AlbeLix.Models.Remote;
using AlbeLix.Models.Remote.Enums;
using AlbeLix.Models.Remote.Interfaces;
using AlbeLix.Models.Remote.Models;
using MinoDor.Model.Pricing.Remote.Interfaces;
using MinoDor.Model.Pricing.Remote.Models;
using AbLog.Commons.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using MinoDor.Model.Pricing.Remote.Enums;

namespace MinoDor.Model.Pricing.Remote
{
    public sealed class RemotePricingService : IRemotePricingService
    {
        #region Singleton Property

        /// <summary>
        /// Stays null until InitializeService runs, so reading Instance earlier throws
        /// NullReferenceException.
        /// </summary>
        private static Lazy<RemotePricingService> _lazyInstance;
        private readonly IAbLog _log;
        private readonly IRemoteEndpoint<RemoteEndpointResponse> _remotePriceEndpoint;

        public static RemotePricingService Instance => _lazyInstance.Value;

        #endregion Singleton Property

        #region Static Methods

        public static void InitializeService(IAbLog log)
        {
            Guard.ThrowIfNull(log, nameof(log));
            // Calling this again replaces the factory, so the next Instance read builds a fresh
            // service with the new log, while earlier references keep the old one.
            _lazyInstance = new Lazy<RemotePricingService>(() => new RemotePricingService(log));
        }

        #endregion Static Methods

        #region Constructor

        /// <summary>
        /// Being private, the constructor is reached only through the lazy factory set up by
        /// InitializeService.
        /// </summary>
        private RemotePricingService(IAbLog log)
        {
            _log = log;
            // Field initializers run before the constructor body, so the token is already set when
            // the endpoint is built here.
            _remotePriceEndpoint = new RemotePricingEndpoint(RemotePricingHost, _priceInformationAccessToken);
        }

        #endregion Constructor

        #region Internal Fields

        /// <summary>
        /// Host of the pricing server; read when the service is first built after InitializeService.
        /// </summary>
        public static string RemotePricingHost = @"https://datahub.pricing.example/v1/";

        /// <summary>
        /// Routes are filled with the app id relative to the client's host; for example, AppId 42
        /// gives products/42 and offers/inappadbuydiscount42.
        /// </summary>
        private readonly string _routePriceInformation = @"products/{0}";
        private readonly string _routeOfferPriceInformation = @"offers/inappadbuydiscount{0}";
        private readonly string _priceInformationAccessToken = @"<PRICE_INFORMATION_ACCESS_TOKEN>";

        /// <summary>
        /// Case-insensitive matching lets camel-case JSON keys such as licenseTypePriceInfo fill
        /// the PascalCase properties.
        /// </summary>
        private readonly JsonSerializerOptions _jsonSerializerOptions = new JsonSerializerOptions()
        {
            PropertyNameCaseInsensitive = true
        };

        #endregion Internal Fields

        #region IRemotePricingService Implementation

        /// <summary>
        /// Throws for a null app or an AppId of zero or less. Server and parse problems come back
        /// as a status rather than an exception, but anything thrown by the endpoint call itself is
        /// not caught here.
        /// </summary>
        public async Task<PriceInformationResponse> GetPriceInformationAsync(AppInformation appInformation)
        {
            Guard.ThrowIfNull(appInformation, nameof(appInformation));
            Guard.ThrowIfZeroOrLess(appInformation.AppId, nameof(appInformation.AppId));

            Dictionary<string, string> headers = new Dictionary<string, string>()
            {
                { "x-abs-useragent", UserAgentHelper.CreateUserAgentHeaderValue(appInformation) }
            };

            RemoteEndpointRequest request = new RemoteEndpointRequest(string.Format(_routePriceInformation, appInformation.AppId), null, _priceInformationAccessToken, headers);
            RemoteEndpointResponse response = await _remotePriceEndpoint.Request(_log, request, RemoteRequestType.Get);

            return ParsePriceResponse(response);
        }

        public async Task<OfferPriceInformationResponse> GetOfferPriceInformationAsync(AppInformation appInformation)
        {
            Guard.ThrowIfNull(appInformation, nameof(appInformation));
            Guard.ThrowIfZeroOrLess(appInformation.AppId, nameof(appInformation.AppId));

            Dictionary<string, string> headers = new Dictionary<string, string>()
            {
                { "x-abs-useragent", UserAgentHelper.CreateUserAgentHeaderValue(appInformation) }
            };

            RemoteEndpointRequest request = new RemoteEndpointRequest(string.Format(_routeOfferPriceInformation, appInformation.AppId), null, _priceInformationAccessToken, headers);
            RemoteEndpointResponse response = await _remotePriceEndpoint.Request(_log, request, RemoteRequestType.Get);

            return ParseOfferPriceResponse(appInformation.AppId, response);
        }

        #endregion IRemotePricingService Implementation

        #region Private Methods

        /// <summary>
        /// The body is deserialized before the status code is checked, so prices from an error
        /// reply are kept too. If the body is null or does not deserialize, the catch returns
        /// ServerError with no prices and no plus flag.
        /// </summary>
        private PriceInformationResponse ParsePriceResponse(RemoteEndpointResponse response)
        {
            try
            {
                PriceInformationResponseData data = JsonSerializer.Deserialize<PriceInformationResponseData>(response.Data, _jsonSerializerOptions);
                LicenseTypePriceInfo licenseInfo = data?.Product?.LicenseTypePriceInfo;
                // The tag must match exactly, case included: tags ["beta", "hasPlusVersion"] give
                // true, while "HasPlusVersion" or no tags give false.
                bool hasPlusVersion = data?.Product?.AdditionalTags?.Any(tag => tag.Equals("hasPlusVersion")) ?? false;

                // Each listed code maps to one status; 500 and any other code, for example 401 or
                // 502, become ServerError and are logged as errors rather than warnings.
                switch (response.ResponseCode)
                {
                    case 200:
                        return new PriceInformationResponse(PriceStatus.Ready, licenseInfo, hasPlusVersion);

                    case 403:
                        _log?.Warn("Retrieving price information failed (Unauthorized)");
                        return new PriceInformationResponse(PriceStatus.Unauthorized, licenseInfo, hasPlusVersion);

                    case 404:
                        _log?.Warn("Retrieving price information failed (Product not found)");
                        return new PriceInformationResponse(PriceStatus.ProductNotFound, licenseInfo, hasPlusVersion);

                    case 429:
                        _log?.Warn("Retrieving price information failed (Too many requests)");
                        return new PriceInformationResponse(PriceStatus.TooManyRequests, licenseInfo, hasPlusVersion);

                    case 503:
                        _log?.Warn("Retrieving price information failed (Server maintenance)");
                        return new PriceInformationResponse(PriceStatus.ServerMaintenance, licenseInfo, hasPlusVersion);

                    case 500:
                    default:
                        _log?.Error("Error while retrieving price information");
                        return new PriceInformationResponse(PriceStatus.ServerError, licenseInfo, hasPlusVersion);
                }
            }
            catch (Exception e)
            {
                _log?.Error("Error while parsing price response", e);
                return new PriceInformationResponse(PriceStatus.ServerError, null, false);
            }
        }

        /// <summary>
        /// Follows the same flow as ParsePriceResponse, but passes the whole data object to
        /// OfferPriceInformationResponse, which uses appId to pick this app's discount. A parse
        /// failure gives ServerError with null data and therefore that type's defaults.
        /// </summary>
        private OfferPriceInformationResponse ParseOfferPriceResponse(int appId, RemoteEndpointResponse response)
        {
            try
            {
                OfferPriceInformationResponseData data = JsonSerializer.Deserialize<OfferPriceInformationResponseData>(response.Data, _jsonSerializerOptions);

                switch (response.ResponseCode)
                {
                    case 200:
                        return new OfferPriceInformationResponse(appId, PriceStatus.Ready, data);

                    case 403:
                        _log?.Warn("Retrieving offer price information failed (Unauthorized)");
                        return new OfferPriceInformationResponse(appId, PriceStatus.Unauthorized, data);

                    case 404:
                        _log?.Warn("Retrieving price information failed (Product not found)");
                        return new OfferPriceInformationResponse(appId, PriceStatus.ProductNotFound, data);

                    case 429:
                        _log?.Warn("Retrieving price information failed (Too many requests)");
                        return new OfferPriceInformationResponse(appId, PriceStatus.TooManyRequests, data);

                    case 503:
                        _log?.Warn("Retrieving price information failed (Server maintenance)");
                        return new OfferPriceInformationResponse(appId, PriceStatus.ServerMaintenance, data);

                    case 500:
                    default:
                        // Unlike the price parser, this branch also logs the code and the raw
                        // body.
                        _log?.Error($"Error while retrieving price information ({response.ResponseCode} - {response.Data})");
                        return new OfferPriceInformationResponse(appId, PriceStatus.ServerError, data);
                }
            }
            catch (Exception e)
            {
                _log?.Error("Error while parsing price response", e);
                return new OfferPriceInformationResponse(appId, PriceStatus.ServerError, null);
            }
        }

        #endregion Private Methods
    }
}
