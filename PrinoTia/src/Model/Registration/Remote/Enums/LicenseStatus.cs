/*
 * License outcomes whose numbers match HTTP status codes, for example Activated is 200; Unknown is
 * 0.
 */
namespace PrinoTia.Model.Registration.Remote.Enums
{
    public enum LicenseStatus
    {
        Unknown,
        Activated = 200,
        InvalidAccessToken = 403,
        NotAcceptable = 406,
        CampaignOrLicenseExpired = 410,
        CampaignInactiveOrTooManyActivations = 423,
        ServerError = 500
    }
}
