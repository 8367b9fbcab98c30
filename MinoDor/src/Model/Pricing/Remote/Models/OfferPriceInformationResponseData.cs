/*
 * JSON shape of the offer endpoint: an offer with active flag, key, prices, per-product discounts
 * and display prices, and a validity window, filled by case-insensitive deserialization.
 */
using System;

namespace MinoDor.Model.Pricing.Remote.Models
{
    public class OfferPriceInformationResponseData
    {
        public Offer Offer { get; set; }
    }

    public class Offer
    {
        public bool Active { get; set; }
        public string Key { get; set; }
        public LicenseTypePriceInfo LicenseTypePriceInfo { get; set; }
        public OfferProduct[] Products { get; set; }
        public Validity Validity { get; set; }
    }

    public class OfferProduct
    {
        public int DisplayPercentageDiscount { get; set; }
        public int ProductId { get; set; }
        public Prices DisplayPrice { get; set; }
    }

    public class Validity
    {
        public DateTime DateFrom { get; set; }
        public DateTime DateTill { get; set; }
    }
}
