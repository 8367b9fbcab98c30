/*
 * Sends pricing requests to one host through RestSharp and turns each HTTP reply into a
 * RemoteEndpointResponse. The constructor fixes host and token and builds one RestClient that
 * every request reuses. Request maps the request type to an HTTP method and attaches the token,
 * version headers, caller headers and values. It then awaits the call and hands the raw reply to
 * RemoteResponseParser.
 */
using AlbeLix;
using AlbeLix.Helper;
using AlbeLix.Models.Remote;
using AlbeLix.Models.Remote.Enums;
using AlbeLix.Models.Remote.Interfaces;
using AlbeLix.Models.Remote.Models;
using AbLog.Commons.Interfaces;
using RestSharp;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MinoDor.Model.Pricing.Remote
{
    public class RemotePricingEndpoint : IRemoteEndpoint<RemoteEndpointResponse>
    {
        #region Constructor

        /// <summary>
        /// A null or whitespace host or token throws here, so every later request has both.
        /// </summary>
        public RemotePricingEndpoint(string host, string token)
        {
            Guard.ThrowIfNullOrWhitespace(host, nameof(host));
            Guard.ThrowIfNullOrWhitespace(token, nameof(token));

            _host = host;
            _token = token;

            _remoteResponseParser = new RemoteResponseParser();
            _client = new RestClient(_host);
        }

        #endregion Constructor

        #region IRemoteEndpoint<RemoteEndpointResponse> Implementation

        public async Task<RemoteEndpointResponse> Request(IAbLog log, RemoteEndpointRequest request, RemoteRequestType remoteRequestType)
        {
            Guard.ThrowIfNull(request, nameof(request));

            // Any request type other than Post goes out as GET.
            Method requestMethod = Method.Get;

            switch (remoteRequestType)
            {
                case RemoteRequestType.Post:
                    requestMethod = Method.Post;
                    break;

                case RemoteRequestType.Get:
                    requestMethod = Method.Get;
                    break;
            }

            var restRequest = new RestRequest(request.Route, requestMethod);
            // The endpoint's own token is sent as the access_token query parameter on every
            // request.
            restRequest.AddQueryParameter("access_token", _token);

            // Version of TorteTro Project
            restRequest.AddHeader("x-abs-tortetro-version", AbCoreInfo.VersionFormatted);
            restRequest.AddHeader("x-abs-tortetro-type", "dotnet");

            if (request.AdditionalHeaders != null)
            {
                foreach (var header in request.AdditionalHeaders)
                {
                    restRequest.AddHeader(header.Key, header.Value);
                }
            }

            if (request.Values != null)
            {
                foreach (var parameter in request.Values)
                {
                    // RestSharp places these values in the query string for GET and in the form
                    // body for POST.
                    restRequest.AddParameter(parameter.Key, parameter.Value);
                }
            }

            var cancellationTokenSource = new CancellationTokenSource();
            var response = await _client.ExecuteAsync(restRequest, cancellationTokenSource.Token);

            // Status handling is left to RemoteResponseParser; this method does not inspect the
            // status code itself.
            return _remoteResponseParser.Parse(response);
        }

        #endregion IRemoteEndpoint<RemoteEndpointResponse> Implementation

        #region Private Fields

        private readonly string _host;
        private readonly string _token;
        private readonly RemoteResponseParser _remoteResponseParser;
        private readonly RestClient _client;

        #endregion Private Fields
    }
}
