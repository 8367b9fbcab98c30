/*
 * Price tables per license kind, each holding one amount per currency (EUR, USD, CHF, GBP), filled
 * from the pricing server's JSON.
 */
namespace MinoDor.Model.Pricing.Remote.Models
{
    public class LicenseTypePriceInfo
    {
        public Prices SubscriptionYearly { get; set; }
        public Prices Lifetime { get; set; }
        public Prices CurrentVersion { get; set; }
    }

    public class Prices
    {
        public double EUR { get; set; }
        public double USD { get; set; }
        public double CHF { get; set; }
        public double GBP { get; set; }
    }
}
