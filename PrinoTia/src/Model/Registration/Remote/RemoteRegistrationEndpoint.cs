/*
 * Sends one REST request to the registration host with the HTTP verb the caller picks, and hands
 * the raw reply to the shared response parser. Host and token are fixed at construction. Each
 * Request adds the token, the client headers, any extra headers and values, then awaits the call.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using AlbeLix;
using AlbeLix.Helper;
using AlbeLix.Models.Remote;
using AlbeLix.Models.Remote.Enums;
using AlbeLix.Models.Remote.Interfaces;
using AlbeLix.Models.Remote.Models;
using AbLog.Commons.Interfaces;
using RestSharp;
using RestSharp.Authenticators;

namespace PrinoTia.Model.Registration.Remote
{
    public class RemoteRegistrationEndpoint : IRemoteEndpoint<RemoteEndpointResponse>
    {
        private readonly string _host;
        private readonly string _token;
        private readonly RemoteResponseParser _remoteResponseParser;
        private readonly RestClient _client;

        /// <summary>
        /// Host and token must be non-blank; one client bound to the host serves all requests.
        /// </summary>
        public RemoteRegistrationEndpoint(string host, string token)
        {
            Guard.ThrowIfNullOrWhitespace(host, nameof(host));
            Guard.ThrowIfNullOrWhitespace(token, nameof(token));

            _host = host;
            _token = token;
            _remoteResponseParser = new RemoteResponseParser();
            _client = new RestClient(_host);
        }

        public async Task<RemoteEndpointResponse> Request(IAbLog log, RemoteEndpointRequest request, RemoteRequestType remoteRequestType)
        {
            Guard.ThrowIfNull(request, nameof(request));
            
            // Post maps to POST and Get to GET; any other request type keeps the GET set here.
            var requestMethod = Method.Get;

            // define request methode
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
            // The token goes in the query string as access_token, next to the same version and
            // type headers that the license endpoint sends.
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

            // The cancellation token comes from a new source created here, so no caller can cancel
            // this request.
            var restResponse = await _client.ExecuteAsync(restRequest, new CancellationTokenSource().Token);

            // Send parsed data back
            return _remoteResponseParser.Parse(restResponse);
        }
    }
}
