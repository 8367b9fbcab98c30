/*
 * Prices and offers are fetched through RemotePricingService from a RunningStubServer that the
 * class shares. Each construction first sets the static pricing host and then initializes the
 * service with a test log, before any test calls Instance. The tests cover a known product, an
 * unknown one, and an inactive offer that DiscountAndUrlHelper must not use. They also cover
 * TipScreenViewModel, which either takes an override price at once or fetches the price after it
 * is built.
 */
using AbLanguage;
using AlbeLix.Models;
using MinoDor.Helper;
using MinoDor.Model.Pricing.Remote;
using MinoDor.Model.Pricing.Remote.Enums;
using MinoDor.Model.TipScreen;
using MinoDor.ViewModel.ViewModels;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Xunit;

namespace HackCheck.Tests.MinoDor
{
    /// <summary>
    /// Prices and offers as the program fetches them, against the pricing server's stand-in, whose
    /// price file holds HackCheck (product 42) at 19.95 EUR a year.
    /// </summary>
    public class RemotePricingTests : IClassFixture<RunningStubServer>
    {
        /// <summary>
        /// Only the id and the names are set. The id is the product held in the server's price
        /// file.
        /// </summary>
        private static readonly AppInformation _hackCheck = new AppInformation { AppId = 42, AppName = "HackCheck", Title = "HackCheck", PromoTag = "hackcheck" };

        public RemotePricingTests(RunningStubServer server)
        {
            RemotePricingService.RemotePricingHost = server.Address;
            RemotePricingService.InitializeService(new TestLog());
        }

        [Fact]
        public async Task ProductPriceIsReadyWithItsEuroPrice()
        {
            var response = await RemotePricingService.Instance.GetPriceInformationAsync(_hackCheck);

            Assert.Equal(PriceStatus.Ready, response.Status);
            Assert.Equal(19.95, response.LicenseTypePriceInfo.SubscriptionYearly.EUR);
            Assert.False(response.HasPlusVersion);
        }

        [Fact]
        public async Task UnknownProductIsNotFound()
        {
            // An id that the server's price file does not hold comes back as ProductNotFound and
            // not as an error.
            var response = await RemotePricingService.Instance.GetPriceInformationAsync(new AppInformation { AppId = 4711 });

            Assert.Equal(PriceStatus.ProductNotFound, response.Status);
        }

        [Fact]
        public async Task InactiveOfferIsNotUsed()
        {
            var offer = await RemotePricingService.Instance.GetOfferPriceInformationAsync(_hackCheck);

            Assert.Equal(PriceStatus.Ready, offer.Status);
            Assert.False(offer.IsOfferActive);
            // With the offer inactive, the helper returns null instead of offer prices for the
            // special offer dialog.
            Assert.Null(await DiscountAndUrlHelper.GetOfferPriceInformationAsync(_hackCheck, Dialog.TrialExpiredSpecialOffer));
        }

        [Fact]
        public async Task TipScreenShowsTheServersPriceUnlessOverridden()
        {
            // An override price is used as the current price at once.
            var overridden = new TipScreenViewModel(new TipScreenParameter { AppInformation = _hackCheck, Language = new Language(), OverridePrice = 9.99 });
            Assert.Equal(9.99, overridden.CurrentPrice);

            // Without an override, the price arrives after construction. The test takes the change
            // of BuyDescription as the sign that it arrived.
            var fetched = new TaskCompletionSource();
            var viewModel = new TipScreenViewModel(new TipScreenParameter { AppInformation = _hackCheck, Language = new Language() });
            ((INotifyPropertyChanged)viewModel).PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(TipScreenViewModel.BuyDescription))
                    fetched.TrySetResult();
            };
            // The price may have come before the handler was added.
            if (viewModel.CurrentPrice > 0)
                fetched.TrySetResult();
            // If neither the handler nor the early check completes the task within ten seconds,
            // WaitAsync throws a TimeoutException and the test fails.
            await fetched.Task.WaitAsync(TimeSpan.FromSeconds(10));

            Assert.Equal(19.95, viewModel.CurrentPrice);
            Assert.False(viewModel.IsPriceOffer);
        }
    }
}
