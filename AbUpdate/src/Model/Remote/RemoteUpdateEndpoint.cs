/*
 * Sends GET requests to the update host with RestSharp and turns each reply into a
 * RemoteEndpointResponse. Each request carries the access token as a query parameter, three
 * identification headers and the request's values. The JSON body is split into its "meta" and
 * "data" sections, which are returned as re-serialized text.
 */
using AbLog.Commons.Interfaces;
using AlbeLix.Models.Remote.Models;
using AlbeLix.Models;
using RestSharp;
using System.Text.Json.Nodes;
using AlbeLix;
using AlbeLix.Helper;
using AbUpdate.Model.Remote.Interfaces;
using System.Text.Json;
using System;
using AbUpdate.Model.Models;


namespace AbUpdate.Model.Remote
{
    public class RemoteUpdateEndpoint : IRemoteUpdateEndpoint
    {
        private readonly AppInformation _appInformation;

        private readonly IAbLog _logger;

        private readonly string _host;

        private readonly string _token;

        private readonly RestClient _client;

        public RemoteUpdateEndpoint(
            AppInformation appInformation,
            IAbLog logger,
            string host,
            string token)
        {
            _appInformation = appInformation;
            _logger = logger;
            _host = host;
            _token = token;
            // One RestClient is created per endpoint instance, bound to the host given at
            // construction and reused for every request.
            _client = new RestClient(_host);
        }

        public RemoteEndpointResponse Request(RemoteEndpointRequest request)
        {
            // Every request uses GET, so RestSharp sends the Values added below as query string
            // parameters.
            var method = Method.Get;


            var restRequest = new RestRequest(request.Route, method);
            restRequest.AddQueryParameter("access_token", _token);

            restRequest.AddHeader("x-abs-abcore-version", AbCoreInfo.VersionFormatted);
            restRequest.AddHeader("x-abs-abcore-type", "dotnet");
            restRequest.AddHeader("x-abs-useragent", UserAgentHelper.CreateUserAgentHeaderValue(_appInformation));

            if (request.Values != null)
            {
                foreach (var keyValuePair in request.Values)
                {
                    restRequest.AddParameter(keyValuePair.Key, keyValuePair.Value);
                }
            }

            // Execute is the synchronous call, so it blocks the calling thread until the response
            // arrives.
            var response = _client.Execute(restRequest);
            return PrepareResponse(response);
        }

        /// <summary>
        /// A body that is blank or not valid JSON yields no parsed node. Otherwise the top-level
        /// "meta" and "data" nodes are serialized back to text, and a section that serializes to an
        /// empty array "[]" becomes an empty string. The status code is converted to its numeric
        /// value, so NotFound becomes 404.
        /// </summary>
        private static RemoteEndpointResponse PrepareResponse(RestResponse restResponse)
        {
            var metaContent = string.Empty;
            var dataContent = string.Empty;

            if (!string.IsNullOrWhiteSpace(restResponse.Content))
            {
                JsonNode content;
                try
                {
                    content = JsonNode.Parse(restResponse.Content);
                }
                catch (JsonException)
                {
                    content = null;
                }
                var meta = content?["meta"];
                var data = content?["data"];

                metaContent = JsonSerializer.Serialize(meta);
                dataContent = JsonSerializer.Serialize(data);

                if (string.Equals(metaContent, "{[]}") || string.Equals(metaContent, "[]"))
                    metaContent = string.Empty;

                if (string.Equals(dataContent, "{[]}") || string.Equals(dataContent, "[]"))
                    dataContent = string.Empty;
            }

            return new RemoteEndpointResponse(Convert.ToInt32(restResponse.StatusCode), metaContent, dataContent, restResponse.Headers);
        }
    }
}
