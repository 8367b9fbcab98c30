/*
 * Supplies the texts and buy action for a tip screen that looks up prices and links under
 * Dialog.Donation. Construction stores the parameter and starts price retrieval. A positive
 * override price is taken directly; otherwise offer and default prices are fetched on a background
 * task, after which IsPriceOffer and BuyDescription are re-notified. BuyDescription chooses a
 * priced or unpriced template depending on CurrentPrice, and LanguageChanged re-notifies it. Buy
 * records a click, opens a link and closes the screen.
 */
using AlbeLix.Helper;
using AbTelemetry;
using System;
using System.Threading.Tasks;
using MinoDor.Helper;
using MinoDor.Model.Pricing.Remote.Enums;
using MinoDor.Model.Pricing.Remote.Models;
using MinoDor.Model.TipScreen;
using AbLanguage.Model;
using AbLog.Commons.Interfaces;

namespace MinoDor.ViewModel.ViewModels
{
    public class TipScreenViewModel : PriceInformationBaseViewModel
    {
        private readonly TipScreenParameter _parameter;

        public TipScreenViewModel(TipScreenParameter parameter, IAbLog log = null) : base(log, parameter)
        {
            // Assigned before RetrievePriceInformation, because that method reads the parameter
            // immediately.
            _parameter = parameter;

            RetrievePriceInformation();
        }

        public string BuyDescription
        {
            get
            {
                // A positive price selects the template that shows the price. Zero or less, as
                // before retrieval completes, selects the fallback template that names only the
                // app.
                if (CurrentPrice > 0)
                {
                    string translation = Language.GetTranslation("MinoDor.TipScreen.BuyWebsite");

                    if (!string.IsNullOrEmpty(translation))
                    {
                        // Title and a positive Year are joined by a space; Year 0 or less leaves
                        // the title unchanged.
                        string title = _parameter.AppInformation.Title;
                        if (_parameter.AppInformation.Year > 0)
                        {
                            title += " " + _parameter.AppInformation.Year;
                        }

                        // {0} receives the title and {1} the price formatted as currency under
                        // _cultureInfo, e.g. 9.5 under en-US gives "$9.50".
                        translation = string.Format(translation, title, CurrentPrice.ToString("C", _cultureInfo));
                        return translation;
                    }
                }
                else
                {
                    string translation = Language.GetTranslation("MinoDor.TipScreen.BuyWebsiteFallback");

                    if (!string.IsNullOrEmpty(translation))
                    {
                        string title = _parameter.AppInformation.Title;
                        if (_parameter.AppInformation.Year > 0)
                        {
                            title += " " + _parameter.AppInformation.Year;
                        }

                        // The fallback template fills only {0}, the title.
                        translation = string.Format(translation, title);
                        return translation;
                    }
                }

                // Reached when the chosen template's translation is null or empty.
                return null;
            }
        }

        public string Title => _parameter.AppInformation.Title;

        public string Feature1 => _parameter.Feature1Key;

        public string Feature2 => _parameter.Feature2Key;

        public string Feature3 => _parameter.Feature3Key;

        public bool ShowTestimonial => _parameter.ShowTestimonial;

        protected override void Buy(object obj)
        {
            // The click is logged with false as its label, before any navigation.
            AbTelemetryFacade.AddLocalEventTelemetry("limitation_screens", "tip_clicked", false);

            // The override link takes precedence. An empty offer URL means no browser opens, but
            // Close still runs.
            if (!string.IsNullOrEmpty(_parameter.OverrideWebsiteLink))
            {
                InternetHelper.OpenUrl(_parameter.OverrideWebsiteLink);
            }
            else
            {
                string offerLink = DiscountAndUrlHelper.GetOfferUrl(_parameter.AppInformation, Dialog.Donation);
                if (!string.IsNullOrEmpty(offerLink))
                {
                    InternetHelper.OpenUrl(offerLink);
                }
            }

            Close();
        }

        protected override void LanguageChanged(LanguageMeta newLanguage)
        {
            InvokePropertyChanged(nameof(BuyDescription));
        }

        protected override void RetrievePriceInformation()
        {
            // With a positive override price, no fetch happens, DefaultPrice stays unset and no
            // notifications are raised.
            if (_parameter.OverridePrice > 0)
            {
                CurrentPrice = _parameter.OverridePrice;
                return;
            }

            // Fire-and-forget: the constructor returns at once, and the notifications at the end
            // are raised from a thread-pool thread.
            Task.Run(async () =>
            {
                try
                {
                    // The offer and default fetches run one after the other and are guarded
                    // separately, so a failure in one is logged without skipping the other.
                    _offerPriceInformationResponse = await DiscountAndUrlHelper.GetOfferPriceInformationAsync(_parameter.AppInformation, Dialog.Donation);
                }
                catch (Exception ex)
                {
                    _log?.Error("Error while retrieving current price", ex);
                }

                try
                {
                    _priceInformationResponse = await DiscountAndUrlHelper.GetPriceInformationAsync(_parameter.AppInformation);
                }
                catch (Exception ex)
                {
                    _log?.Error("Error while retrieving default price", ex);
                }

                if (_priceInformationResponse != null)
                {
                    // The yearly-subscription price is read from each response.
                    DefaultPrice = GetPriceForLicenseType(_priceInformationResponse.LicenseTypePriceInfo, LicenseType.SubscriptionYearly);
                }

                if (_offerPriceInformationResponse != null)
                {
                    CurrentPrice = GetPriceForLicenseType(_offerPriceInformationResponse.LicenseTypePriceInfo, LicenseType.SubscriptionYearly);
                }
                else
                {
                    // No offer response means the current price copies DefaultPrice, which keeps
                    // its earlier value if the default fetch also failed.
                    CurrentPrice = DefaultPrice;
                }

                InvokePropertyChanged(nameof(IsPriceOffer));
                // BuyDescription depends on CurrentPrice, so it is re-read once the price is
                // final.
                InvokePropertyChanged(nameof(BuyDescription));
            });
        }
    }
}
