/*
 * Apart from Unknown, the values use HTTP status code numbers. Only Ready lets the helper return a
 * response.
 */
namespace MinoDor.Model.Pricing.Remote.Enums
{
    public enum PriceStatus
    {
        Unknown = 0,
        Ready = 200,
        Unauthorized = 403,
        ProductNotFound = 404,
        TooManyRequests = 423,
        ServerError = 500,
        ServerMaintenance = 503
    }
}
