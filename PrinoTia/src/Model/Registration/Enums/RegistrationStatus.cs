/*
 * The three states a registration can be in, returned by registration calls.
 */
namespace PrinoTia.Model.Registration.Enums
{
    public enum RegistrationStatus
    {
        Registered,
        WaitingForActivation,
        Unregistered
    }
}
