/*
 * GetOfferUrl builds the shop link from the app id, the dialog, the promo tag and the days left.
 * Each case compares it with the expected path on the shop host.
 */
using AlbeLix.Models;
using MinoDor.Helper;
using MinoDor.Model.Pricing.Remote.Enums;
using Xunit;

namespace HackCheck.Tests.MinoDor
{
    public class DiscountAndUrlHelperTests
    {
        /// <summary>
        /// In these cases the special offer dialog leads to the discount path, the license dialog
        /// puts the 5 days left into its part, and the trial dialog leaves them out. The promo tag
        /// appears in lower case at the end.
        /// </summary>
        [Theory]
        [InlineData(Dialog.Donation, "hackcheck", -1, "inappadbuyfull/42/donation/hackcheck")]
        [InlineData(Dialog.LicenseWithin, "HackCheck-Portal", 5, "inappadbuyfull/42/license-within-5-portal/hackcheck-portal")]
        [InlineData(Dialog.LicenseExpiredSpecialOffer, "hackcheck", -1, "inappadbuydiscount/42/license-expired-specialoffer/hackcheck")]
        [InlineData(Dialog.TrialWithin, "hackcheck", 5, "inappadbuyfull/42/trial-within/hackcheck")]
        public void ShopLinkFollowsTheDialogAndPromoTag(Dialog dialog, string promoTag, int daysLeft, string path)
        {
            var appInformation = new AppInformation { AppId = 42, PromoTag = promoTag };

            Assert.Equal("https://go.obrotia.example/" + path, DiscountAndUrlHelper.GetOfferUrl(appInformation, dialog, daysLeft));
        }
    }
}
