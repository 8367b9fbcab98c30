using AlbeLix.Models;
using MinoDor.Helper;
using MinoDor.Model.Pricing.Remote.Enums;
using Xunit;

namespace HackCheck.Tests.MinoDor
{
    public class DiscountAndUrlHelperTests
    {
        [Theory]
        [InlineData(Dialog.Donation, "hackcheck", -1, "inappadbuyfull/42/donation/hackcheck")]
        [InlineData(Dialog.DonationFunctionUpgrade, "hackcheck", -1, "inappadbuyfull/42/donation-functionupgrade/hackcheck")]
        [InlineData(Dialog.LicenseWithin, "hackcheck", -1, "inappadbuyfull/42/license-within/hackcheck")]
        [InlineData(Dialog.LicenseWithin, "HackCheck-Portal", 5, "inappadbuyfull/42/license-within-5-portal/hackcheck-portal")]
        [InlineData(Dialog.LicenseExpired, "hackcheck", -1, "inappadbuyfull/42/license-expired/hackcheck")]
        [InlineData(Dialog.LicenseExpiredSpecialOffer, "hackcheck", -1, "inappadbuydiscount/42/license-expired-specialoffer/hackcheck")]
        [InlineData(Dialog.TrialWithin, "hackcheck", 5, "inappadbuyfull/42/trial-within/hackcheck")]
        [InlineData(Dialog.TrialExpiredSpecialOffer, "hackcheck-portal", -1, "inappadbuydiscount/42/trial-expired-specialoffer-portal/hackcheck-portal")]
        [InlineData(Dialog.TrialExpired, "hackcheck", -1, "inappadbuyfull/42/trial-expired/hackcheck")]
        [InlineData(Dialog.TrialFunctionUpgrade, "hackcheck", -1, "inappadbuyfull/42/trial-functionupgrade/hackcheck")]
        [InlineData(Dialog.TrialFirstTimeDiscount, "hackcheck", -1, "inappadbuydiscount/42/trial-firsttimediscount/hackcheck")]
        [InlineData(Dialog.TrialSoonExpiringSpecialOffer, "hackcheck", -1, "inappadbuydiscount/42/trial-soonexpiring-specialoffer/hackcheck")]
        [InlineData(Dialog.TrialSoonExpiringFirstTimeOfferSpecialOffer, "hackcheck", -1, "inappadbuydiscount/42/trial-soonexpiring-firsttimeoffer-specialoffer/hackcheck")]
        public void ShopLinkFollowsTheDialogAndPromoTag(Dialog dialog, string promoTag, int daysLeft, string path)
        {
            var appInformation = new AppInformation { AppId = 42, PromoTag = promoTag };

            Assert.Equal("https://go.obrotia.example/" + path, DiscountAndUrlHelper.GetOfferUrl(appInformation, dialog, daysLeft));
        }
    }
}
