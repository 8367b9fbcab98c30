/*
 * Reasons an activation can be cancelled: none, changing the email address, resending the email,
 * or an error.
 */
namespace PrinoTia.ViewModel.Enums
{
    public enum ActivationCancelledReason
    {
        None,

        ChangeEmailAddress,

        ResendEmail,

        Error
    }
}
