/*
 * Defines an endpoint whose Request takes a log, the request data and a Post or Get choice, and
 * yields a T asynchronously.
 */
using AlbeLix.Models.Remote.Enums;
using AlbeLix.Models.Remote.Models;
using AbLog.Commons.Interfaces;
using System.Threading.Tasks;

namespace AlbeLix.Models.Remote.Interfaces
{
    public interface IRemoteEndpoint<T>
    {
        Task<T> Request(IAbLog log,
                        RemoteEndpointRequest request,
                        RemoteRequestType remoteRequestType);
    }
}
