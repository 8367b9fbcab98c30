/*
 * Picks the HTTP-style method, Post or Get, for remote endpoint requests.
 */
namespace AlbeLix.Models.Remote.Enums
{
    public enum RemoteRequestType
    {
        Post,
        Get
    }
}
