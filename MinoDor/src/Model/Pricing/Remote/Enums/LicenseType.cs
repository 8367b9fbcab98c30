/*
 * Three license kinds: current version, yearly subscription and lifetime.
 */
namespace MinoDor.Model.Pricing.Remote.Enums
{
    public enum LicenseType
    {
        CurrentVersion,
        SubscriptionYearly,
        Lifetime
    }
}
