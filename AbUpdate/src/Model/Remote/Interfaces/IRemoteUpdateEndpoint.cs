using AlbeLix.Models.Remote.Models;

namespace AbUpdate.Model.Remote.Interfaces
{
    public interface IRemoteUpdateEndpoint
    {
        /// <summary>
        /// Sends the request to the update server and gives back its meta and data parts.
        /// </summary>
        RemoteEndpointResponse Request(RemoteEndpointRequest request);
    }
}
