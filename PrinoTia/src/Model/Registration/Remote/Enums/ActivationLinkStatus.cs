/*
 * Outcome of a send-activation-link request; Unknown is the default zero value.
 */
namespace PrinoTia.Model.Registration.Remote.Enums
{
    public enum ActivationLinkStatus
    {
        Unknown,
        InvalidInformation,
        InvalidAccessToken,
        TooManyRequests,
        ServerError,
        Created
    }
}
