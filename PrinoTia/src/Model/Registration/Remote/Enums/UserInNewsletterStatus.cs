/*
 * Result of asking whether an email is in the newsletter; Unknown is the default zero value.
 */
namespace PrinoTia.Model.Registration.Remote.Enums
{
    public enum UserInNewsletterStatus
    {
        Unknown,
        InvalidInformation,
        InvalidAccessToken,
        EmailBlacklisted,
        NotInNewsletter,
        TooManyRequests,
        ServerError,
        Ok
    }
}
