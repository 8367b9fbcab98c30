/*
 * Exposes two read-only response texts: a customer message and a general message.
 */
namespace AlbeLix.Models.Remote.Interfaces
{
    public interface IResponse
    {
        string CustomerMessage { get; }
        string Message { get; }
    }
}
