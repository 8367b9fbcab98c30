/*
 * Builds purchase-link URLs for the in-app dialogs and fetches remote price information for an
 * app. Read-only tables map each Dialog to a URL path segment and to a discount kind, and the
 * discount kind picks the function segment. GetOfferUrl joins these with the app id and promo tag.
 * Both async methods call RemotePricingService.Instance and return null unless the response is
 * Ready; offers must also be active and within their validity window.
 */
using AlbeLix.Helper;
using AlbeLix.Models;
using MinoDor.Model.Pricing.Remote;
using MinoDor.Model.Pricing.Remote.Enums;
using MinoDor.Model.Pricing.Remote.Models;
using System;
using System.Collections.Generic;

namespace MinoDor.Helper
{
    public static class DiscountAndUrlHelper
    {
        /// <summary>
        /// Placeholders are filled in order: function segment, app id, dialog segment, promo tag.
        /// </summary>
        private const string _baseUrl = "https://go.obrotia.example/{0}/{1}/{2}/{3}";

        /// <summary>
        /// Picks the function segment: None gets the full-price function and Offer gets the
        /// discount function.
        /// </summary>
        private enum Discount
        {
            None,
            Offer
        }

        /// <summary>
        /// Each of the twelve Dialog values has an entry here and in _dialogDiscounts. A value
        /// added to Dialog without entries in both tables makes the indexers throw
        /// KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<Dialog, string> _dialogStrings = new()
        {
            { Dialog.Donation, "donation" },
            { Dialog.DonationFunctionUpgrade, "donation-functionupgrade" },
            { Dialog.LicenseWithin, "license-within" },
            { Dialog.LicenseExpired, "license-expired" },
            { Dialog.LicenseExpiredSpecialOffer, "license-expired-specialoffer" },
            { Dialog.TrialWithin, "trial-within" },
            { Dialog.TrialExpiredSpecialOffer, "trial-expired-specialoffer" },
            { Dialog.TrialExpired, "trial-expired" },
            { Dialog.TrialFunctionUpgrade, "trial-functionupgrade" },
            { Dialog.TrialFirstTimeDiscount, "trial-firsttimediscount" },
            { Dialog.TrialSoonExpiringSpecialOffer, "trial-soonexpiring-specialoffer" },
            { Dialog.TrialSoonExpiringFirstTimeOfferSpecialOffer, "trial-soonexpiring-firsttimeoffer-specialoffer" }
        };


        /// <summary>
        /// Only the special-offer and first-time discount dialogs map to Offer, so only they get the
        /// discount link and a remote offer lookup.
        /// </summary>
        private static readonly Dictionary<Dialog, Discount> _dialogDiscounts = new()
        {
            { Dialog.Donation, Discount.None },
            { Dialog.DonationFunctionUpgrade, Discount.None },
            { Dialog.LicenseWithin, Discount.None },
            { Dialog.LicenseExpired, Discount.None },
            { Dialog.LicenseExpiredSpecialOffer, Discount.Offer },
            { Dialog.TrialWithin, Discount.None },
            { Dialog.TrialExpiredSpecialOffer, Discount.Offer },
            { Dialog.TrialExpired, Discount.None },
            { Dialog.TrialFunctionUpgrade, Discount.None },
            { Dialog.TrialFirstTimeDiscount, Discount.Offer },
            { Dialog.TrialSoonExpiringSpecialOffer, Discount.Offer },
            { Dialog.TrialSoonExpiringFirstTimeOfferSpecialOffer, Discount.Offer }
        };

        /// <summary>
        /// Maps each discount kind to the function segment in the URL; both Discount values are
        /// covered.
        /// </summary>
        private static readonly Dictionary<Discount, string> _functions = new()
        {
            { Discount.None, "inappadbuyfull" },
            { Discount.Offer, "inappadbuydiscount" }
        };

        /// <summary>
        /// Example: AppId 42, PromoTag "Store-Portal", LicenseWithin, daysLeft 5 gives dialog
        /// segment "license-within-5-portal" and function "inappadbuyfull". The URL ends in
        /// "/inappadbuyfull/42/license-within-5-portal/store-portal".
        /// </summary>
        public static string GetOfferUrl(AppInformation appInformation, Dialog dialog, int daysLeft = -1)
        {
            Guard.ThrowIfNull(appInformation, nameof(appInformation));
            Guard.ThrowIfZeroOrLess(appInformation.AppId, nameof(appInformation.AppId));
            Guard.ThrowIfNullOrWhitespace(appInformation.PromoTag, nameof(appInformation.PromoTag));
            // This lowercased copy is used only for the suffix test. The URL gets the original
            // tag, which the final ToLower lowercases.
            string promoTag = appInformation.PromoTag.ToLower();

            string dialogString = _dialogStrings[dialog];
            // Only LicenseWithin takes a day count, and only when it is positive; the default -1
            // and 0 add no suffix.
            if (dialog == Dialog.LicenseWithin && daysLeft > 0)
                dialogString += $"-{daysLeft}";

            // The suffix test ignores case, so "Shop-PORTAL" also adds "-portal".
            if (promoTag.EndsWith("-portal"))
                dialogString += "-portal";

            Discount discount = _dialogDiscounts[dialog];
            string function = _functions[discount];
            // The whole string is lowercased, host and promo tag included.
            return string.Format(_baseUrl, function, appInformation.AppId, dialogString, appInformation.PromoTag).ToLower();
        }

        /// <summary>
        /// Dialogs mapped to Discount.None return null without any remote call.
        /// </summary>
        public static async System.Threading.Tasks.Task<OfferPriceInformationResponse> GetOfferPriceInformationAsync(AppInformation appInformation, Dialog dialog)
        {
            Guard.ThrowIfNull(appInformation, nameof(appInformation));
            Guard.ThrowIfZeroOrLess(appInformation.AppId, nameof(appInformation.AppId));

            if (_dialogDiscounts[dialog] == Discount.Offer)
            {
                OfferPriceInformationResponse offerPriceInfoResponse = await RemotePricingService.Instance.GetOfferPriceInformationAsync(appInformation);
                // Returns the offer only when its status is Ready, it is active, and the current
                // UTC time lies between ValidFrom and ValidTill, with both ends counting.
                // Otherwise the method falls through to null.
                if (offerPriceInfoResponse.Status == PriceStatus.Ready && offerPriceInfoResponse.IsOfferActive
                    && DateTime.UtcNow >= offerPriceInfoResponse.ValidFrom && DateTime.UtcNow <= offerPriceInfoResponse.ValidTill)
                    return offerPriceInfoResponse;
            }
            return null;
        }

        /// <summary>
        /// Unlike the offer lookup, this method takes no dialog and always calls the service.
        /// </summary>
        public static async System.Threading.Tasks.Task<PriceInformationResponse> GetPriceInformationAsync(AppInformation appInformation)
        {
            Guard.ThrowIfNull(appInformation, nameof(appInformation));
            Guard.ThrowIfZeroOrLess(appInformation.AppId, nameof(appInformation.AppId));

            PriceInformationResponse priceInfoResponse = await RemotePricingService.Instance.GetPriceInformationAsync(appInformation);
            // Any status other than Ready, such as ServerMaintenance, yields null.
            return priceInfoResponse.Status == PriceStatus.Ready ? priceInfoResponse : null;
        }
    }
}
