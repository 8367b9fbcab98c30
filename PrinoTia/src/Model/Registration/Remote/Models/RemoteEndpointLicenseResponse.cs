using System.Net;

namespace PrinoTia.Model.Registration.Remote.Models
{
    /// <summary>
    /// HTTP status code of the licence server's answer and its body, which is null when the body
    /// could not be read.
    /// </summary>
    public class RemoteEndpointLicenseResponse
    {
        public HttpStatusCode StatusCode { get; private set; }

        public ValidityResponseDTO Content { get; private set; }

        public RemoteEndpointLicenseResponse(HttpStatusCode statusCode, ValidityResponseDTO content)
        {
            StatusCode = statusCode;
            Content = content;
        }
    }
}
