/*
 * Immutable summary of an offer reply for one app: its status, prices, active flag, key, that
 * app's discount and its validity window, with fallback defaults when data or the offer is
 * missing.
 */
using MinoDor.Model.Pricing.Remote.Enums;
using System;
using System.Linq;

namespace MinoDor.Model.Pricing.Remote.Models
{
    public class OfferPriceInformationResponse
    {
        public PriceStatus Status { get; }
        public LicenseTypePriceInfo LicenseTypePriceInfo { get; }
        public bool IsOfferActive { get; }
        public string OfferKey { get; }
        public int Discount { get; }
        public DateTime ValidFrom { get; }
        public DateTime ValidTill { get; }

        public OfferPriceInformationResponse(int appId, PriceStatus status, OfferPriceInformationResponseData data)
        {
            Discount = 0;
            Status = status;
            LicenseTypePriceInfo = data?.Offer?.LicenseTypePriceInfo;
            IsOfferActive = data?.Offer?.Active ?? false;
            OfferKey = data?.Offer?.Key;

            // Discount comes from the product whose ProductId equals appId; for example, appId 7
            // with products 3 and 7 takes product 7's value, and no match keeps 0.
            OfferProduct product = data?.Offer?.Products.FirstOrDefault(e => e.ProductId == appId);

            if (product != null)
            {
                Discount = product.DisplayPercentageDiscount;
            }

            // Without an offer the window spans MinValue to MaxValue, so it never limits the offer
            // by date.
            ValidFrom = data?.Offer?.Validity.DateFrom ?? DateTime.MinValue;
            ValidTill = data?.Offer?.Validity.DateTill ?? DateTime.MaxValue;
        }
    }
}
