/*
 * JSON shape of the product endpoint: license prices plus free-form tags that the pricing service
 * scans.
 */
namespace MinoDor.Model.Pricing.Remote.Models
{
    public class PriceInformationResponseData
    {
        public Product Product { get; set; }
    }

    public class Product
    {
        public LicenseTypePriceInfo LicenseTypePriceInfo { get; set; }

        public string[] AdditionalTags { get; set; }
    }
}
