/*
 * Immutable result of a product price request: the status derived from the HTTP code, the license
 * prices (null when parsing failed) and whether the product carries the plus-version tag.
 */
using MinoDor.Model.Pricing.Remote.Enums;

namespace MinoDor.Model.Pricing.Remote.Models
{
    public class PriceInformationResponse
    {
        public PriceStatus Status { get; }

        public LicenseTypePriceInfo LicenseTypePriceInfo { get; }

        public bool HasPlusVersion { get; }

        public PriceInformationResponse(PriceStatus status, LicenseTypePriceInfo info, bool hasPlusVersion)
        {
            Status = status;
            LicenseTypePriceInfo = info;
            HasPlusVersion = hasPlusVersion;
        }
    }
}
