/*
 * Turns a RestSharp response into a RemoteEndpointResponse: the status code as an int, the
 * response headers, and the meta and data members of the JSON body re-serialized as strings.
 */
using AlbeLix.Models.Remote.Models;
using RestSharp;
using System;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace AlbeLix.Models.Remote
{
    /// <summary>
    /// Splits a server's {meta, data} JSON body into its two parts and keeps the HTTP status code.
    /// </summary>
    public class RemoteResponseParser
    {
        public RemoteEndpointResponse Parse(RestResponse restResponse)
        {
            var metaContent = string.Empty;
            var dataContent = string.Empty;

            // An empty or whitespace body skips parsing and leaves both parts as empty strings.
            if (!string.IsNullOrWhiteSpace(restResponse.Content))
            {
                var content = JsonNode.Parse(restResponse.Content);

                // A member that is missing from the body serializes as the text "null", not as an
                // empty string.
                metaContent = JsonSerializer.Serialize(content!["meta"]);
                dataContent = JsonSerializer.Serialize(content!["data"]);

                // An empty JSON array is treated as no content, so callers get an empty string.
                if (string.Equals(metaContent, "[]"))
                    metaContent = string.Empty;

                if (string.Equals(dataContent, "[]"))
                    dataContent = string.Empty;
            }

            return new RemoteEndpointResponse(Convert.ToInt32(restResponse.StatusCode), metaContent, dataContent, restResponse.Headers);
        }
    }
}
