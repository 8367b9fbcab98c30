/*
 * Contract for fetching normal and offer price information for an app. DiscountAndUrlHelper calls
 * methods with these signatures on RemotePricingService.Instance.
 */
using AlbeLix.Models;
using MinoDor.Model.Pricing.Remote.Models;
using System.Threading.Tasks;

namespace MinoDor.Model.Pricing.Remote.Interfaces
{
    public interface IRemotePricingService
    {
        Task<PriceInformationResponse> GetPriceInformationAsync(AppInformation appInformation);
        Task<OfferPriceInformationResponse> GetOfferPriceInformationAsync(AppInformation appInformation);
    }
}
