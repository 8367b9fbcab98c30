/*
 * Holds an endpoint call's result: the HTTP status code as an int, the "meta" and "data" JSON
 * sections as text, and the RestSharp headers. The setters are private, so values are fixed at
 * construction.
 */
using RestSharp;
using System.Collections.Generic;


namespace AlbeLix.Models.Remote.Models
{
    public class RemoteEndpointResponse
    {
        public int ResponseCode { get; private set; }

        public string Meta { get; private set; }

        public string Data { get; private set; }

        public IEnumerable<Parameter> Headers { get; private set; }

        public RemoteEndpointResponse(
            int responseCode,
            string meta,
            string data,
            IEnumerable<Parameter> headers)
        {
            ResponseCode = responseCode;
            Meta = meta;
            Data = data;
            Headers = headers;
        }
    }
}
