/*
 * Sends one REST request to the license host and turns the reply into a status code plus an
 * optional validity object. The constructor fixes the host and access token. Each Request call
 * builds a request from the caller's route, extra headers and values, runs it through the shared
 * client, and deserializes the body itself with System.Text.Json.
 */
using System;
using System.Threading.Tasks;
using AlbeLix;
using AlbeLix.Helper;
using AlbeLix.Models.Remote;
using AlbeLix.Models.Remote.Enums;
using AlbeLix.Models.Remote.Interfaces;
using AlbeLix.Models.Remote.Models;
using AbLog.Commons.Interfaces;
using PrinoTia.Model.Registration.Remote.Models;
using RestSharp;
using RestSharp.Authenticators;

namespace PrinoTia.Model.Registration.Remote
{
    public class RemoteLicenseEndpoint : IRemoteEndpoint<RemoteEndpointLicenseResponse>
    {
        private readonly string _host;
        private readonly string _token;
        private readonly RemoteResponseParser _remoteResponseParser;
        private readonly RestClient _client;

        /// <summary>
        /// Host and token must both be non-blank; the client is bound to the host once and reused
        /// by every request.
        /// </summary>
        public RemoteLicenseEndpoint(string host, string token)
        {
            Guard.ThrowIfNullOrWhitespace(host, nameof(host));
            Guard.ThrowIfNullOrWhitespace(token, nameof(token));

            _host = host;
            _token = token;
            _remoteResponseParser = new RemoteResponseParser();
            _client = new RestClient(_host);
        }

        /// <summary>
        /// The log may be null, and then deserialization warnings are skipped.
        /// </summary>
        public async Task<RemoteEndpointLicenseResponse> Request(IAbLog log, RemoteEndpointRequest request, RemoteRequestType remoteRequestType)
        {
            Guard.ThrowIfNull(request, nameof(request));

            var restRequest = new RestRequest(request.Route);
            // The token travels as the access_token query parameter, and the two headers report
            // the client's core version and runtime type.
            restRequest.AddQueryParameter("access_token", _token);
            restRequest.AddHeader("x-abs-tortetro-version", AbCoreInfo.VersionFormatted);
            restRequest.AddHeader("x-abs-tortetro-type", "dotnet");

            // Add additional headers
            if (request.AdditionalHeaders is not null)
            {
                foreach (var header in request.AdditionalHeaders)
                {
                    restRequest.AddHeader(header.Key, header.Value);
                }
            }

            // Add request body
            if (request.Values is not null)
            {
                foreach (var parameter in request.Values)
                {
                    restRequest.AddParameter(parameter.Key, parameter.Value);
                }
            }

            // Execute runs synchronously, so this method has already finished its network work
            // before it returns its task.
            var restResponse = _client.Execute<ValidityResponseDTO>(restRequest);

            ValidityResponseDTO? content;
            try
            {
                // Any exception here, such as one from empty or malformed JSON, is logged along
                // with the raw body and leaves content null. Callers then receive the status code
                // with no validity data and must check for null.
                content = System.Text.Json.JsonSerializer.Deserialize<ValidityResponseDTO>(restResponse.Content);
            }
            catch (Exception serverResponseParserError)
            {
                log?.Warn("Error while deserializing response content", serverResponseParserError);
                log?.Warn(restResponse.Content);
                content = null;
            }

            // Send parsed data back
            return new RemoteEndpointLicenseResponse
            (
                restResponse.StatusCode,
                content
            );
        }
    }
}
