/*
 * Reasons a send-activation-link request can fail, with explicit numbers; None is 0 and Error is
 * 7.
 */
namespace PrinoTia.Model.Registration.Remote.Enums
{
    public enum ActivationLinkErrorCode
    {
        None = 0,

        NoEmail = 1,

        NoCultureInfo = 2,

        InvalidCultureInfo = 3,

        InvalidEmailAddress = 4,

        EmailOnBlacklist = 5,

        InvalidCustomerTag = 6,

        Error = 7
    }
}
