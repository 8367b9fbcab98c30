/*
 * Defines one asynchronous contract: send a request with a request type and await the endpoint's
 * response.
 */
using System.Threading.Tasks;
using AlbeLix.Models.Remote.Enums;
using AlbeLix.Models.Remote.Models;
using PrinoTia.Model.Registration.Remote.Enums;
using PrinoTia.Model.Registration.Remote.Models;

namespace PrinoTia.Model.Registration.Remote.Interfaces
{
    public interface IRemoteRegistrationEndpoint
    {
        /// <summary>
        /// The request type is passed separately from the request object itself.
        /// </summary>
        Task<RemoteEndpointResponse> Request(RemoteEndpointRequest request, RemoteRequestType remoteRequestType);
    }
}
