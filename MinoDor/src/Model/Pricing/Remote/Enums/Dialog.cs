/*
 * Names the purchase dialogs; DiscountAndUrlHelper maps each value to a URL segment and to full or
 * discounted pricing.
 */
namespace MinoDor.Model.Pricing.Remote.Enums
{
    public enum Dialog
    {
        Donation,
        DonationFunctionUpgrade,
        LicenseWithin,
        LicenseExpired,
        LicenseExpiredSpecialOffer,
        TrialWithin,
        TrialExpiredSpecialOffer,
        TrialExpired,
        TrialFunctionUpgrade,
        TrialFirstTimeDiscount,
        TrialSoonExpiringSpecialOffer,
        TrialSoonExpiringFirstTimeOfferSpecialOffer
    }
}
