using AlbeLix.Models;
using AbLanguage;

namespace MinoDor.Model.Interfaces
{
    /// <summary>
    /// Settings a screen uses to show a price and link, with optional overrides.
    /// </summary>
    public interface IPriceInformation
    {
        AppInformation AppInformation { get; set; }
        Language Language { get; set; }
        /// <summary>
        /// Overrides the price
        /// </summary>
        double OverridePrice { get; set; }
        /// <summary>
        /// Overrides the website link
        /// </summary>
        string OverrideWebsiteLink { get; set; }
    }
}
