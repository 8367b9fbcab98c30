/*
 * View model behind the license screen. It builds localized texts about the remaining license days
 * and a discount offer, and it loads prices for the yearly subscription. The constructor
 * immediately starts RetrievePriceInformation, which either takes a fixed override price or
 * fetches default and offer prices on a background task, then raises change notifications for the
 * dependent texts. All texts are read through the inherited Language, and LanguageChanged
 * announces them again when the language switches. Buy records telemetry, opens an override link
 * or an offer URL, then raises the close event.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using AlbeLix.Commands;
using AlbeLix.Helper;
using AlbeLix.Models;
using MinoDor.Helper;
using MinoDor.Model.LicenseScreen;
using MinoDor.Model.Pricing.Remote.Enums;
using MinoDor.Model.Pricing.Remote.Models;
using AbLog.Commons.Interfaces;
using AbTelemetry;

namespace MinoDor.ViewModel.ViewModels
{
    /// <summary>
    /// ViewModel for the license screen
    /// </summary>
    public class LicenseScreenViewModel : PriceInformationBaseViewModel
    {
        /// <summary>
        /// Same object the base constructor validated, so a null parameter is already rejected
        /// there.
        /// </summary>
        private readonly LicenseScreenParameter _parameter;

        /// <summary>
        /// Number of days until the current license/trial version will expire
        /// </summary>
        public int DaysLeft => _parameter.DaysLeft;

        /// <summary>
        /// Headline of the license screen
        /// </summary>
        public string Title => Language.GetTranslation(_parameter.DaysLeft == 0
            ? "MinoDor.LicenseScreen.LicenseExpired"
            : "MinoDor.LicenseScreen.LicenseExpiresSoon");

        /// <summary>
        /// Returns the days left text, depending on the number of days (DaysLeft).
        /// </summary>
        public string DaysLeftText
        {
            get
            {
                // Zero picks the no-days text and one picks the singular; any other value,
                // negative ones included, picks the plural. The count is then inserted with
                // string.Format, so for example DaysLeft 5 gives the plural text filled with 5.
                var textKey = DaysLeft switch
                {
                    0 => "MinoDor.LicenseScreen.NoRemainingDays",
                    1 => "MinoDor.LicenseScreen.RemainingDay",
                    _ => "MinoDor.LicenseScreen.RemainingDays",
                };
                var text = Language.GetTranslation(textKey);

                return string.Format(text, DaysLeft);
            }
        }

        /// <summary>
        /// Returns the paragraph 1 text (red text at license screen) with first appinformation title
        /// </summary>
        public string Paragraph1Part1Text
        {
            get
            {
                var textKey = "MinoDor.FirstTimeDiscount.Paragraph1Part1";
                var text = Language.GetTranslation(textKey);
                // The app title is inserted only when both the translation and the title exist,
                // otherwise the fallback translation is returned. A Year above zero is appended to
                // the title after a space.
                if (!string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(_parameter?.AppInformation?.Title))
                {
                    var title = _parameter.AppInformation.Title;
                    if (_parameter.AppInformation.Year > 0)
                    {
                        title = _parameter.AppInformation.Title + " " + _parameter.AppInformation.Year;
                    }
                    text = string.Format(text, title);
                    return text;
                }
                text = Language.GetTranslation("MinoDor.FirstTimeDiscount.Paragraph1Part1Fallback");
                return text;
            }
        }

        /// <summary>
        /// Returns the paragraph 1 text (red text at license screen) with discount
        /// </summary>
        public string Paragraph1Part2Text
        {
            get
            {
                var textKey = "MinoDor.FirstTimeDiscount.Paragraph1Part2";
                var text = Language.GetTranslation(textKey);
                // Discount stays 0 until the offer response arrives, so the fallback shows first
                // and is replaced once RetrievePriceInformation raises the change.
                if (!string.IsNullOrEmpty(text) && Discount > 0)
                {
                    text = string.Format(text, Discount);
                    return text;
                }

                return Language.GetTranslation("MinoDor.FirstTimeDiscount.Paragraph1Part2Fallback");
            }
        }

        /// <summary>
        /// Returns the paragraph 1 text (red text at license screen) with prices
        /// </summary>
        public string Paragraph1Part3Text
        {
            get
            {
                var textKey = "MinoDor.FirstTimeDiscount.Paragraph1Part3";
                var text = Language.GetTranslation(textKey);
                // Returns null rather than a fallback while CurrentPrice is 0. The price is
                // formatted as currency with _cultureInfo from the base class.
                if (!string.IsNullOrEmpty(text) && CurrentPrice > 0)
                {
                    text = string.Format(text, CurrentPrice.ToString("C", _cultureInfo));
                    return text;
                }

                return null;
            }
        }

        /// <summary>
        /// The button style to use
        /// </summary>
        public Style ButtonStyle
        {
            get
            {
                // A DaysLeft of 0 selects the expired button style; any other value selects the
                // normal one.
                return Application.Current.TryFindResource(
                    DaysLeft == 0 ? "LicenseScreenExpiredButtonStyle" : "LicenseScreenButtonStyle"
                ) as Style;
            }
        }

        /// <summary>
        /// Gets the discount in percent as a number starting at 0 (is 0% if no discount available).
        /// </summary>
        public int Discount => _offerPriceInformationResponse?.Discount ?? 0;

        /// <summary>
        /// Gets the "first time discount"
        /// </summary>
        public bool FirstTimeDiscount { get; }

        /// <summary>
        /// Standard constructor
        /// </summary>
        public LicenseScreenViewModel(
            LicenseScreenParameter parameter,
            IAbLog? log = null,
            bool firstTimeDiscount = false
        ) : base(log, parameter)
        {
            _parameter = parameter;
            FirstTimeDiscount = firstTimeDiscount;

            // Price loading starts inside the constructor. Unless an override price is set, it
            // finishes later on a thread-pool task, so prices read right after construction can
            // still be 0.
            RetrievePriceInformation();
        }

        /// <inheritdoc />
        protected override void Buy(object obj)
        {
            AbTelemetry.AbTelemetryFacade.AddLocalEventTelemetry("limitation_screens", FirstTimeDiscount ? "license_firsttime_clicked" : "license_clicked", false);

            if (!string.IsNullOrEmpty(_parameter.OverrideWebsiteLink))
            {
                AlbeLix.Helper.InternetHelper.OpenUrl(_parameter.OverrideWebsiteLink);
            }
            else
            {
                // The dialog is chosen in this order: any days left gives
                // TrialExpiredSpecialOffer, otherwise FirstTimeDiscount gives the first-time
                // offer, otherwise TrialSoonExpiringSpecialOffer. RetrievePriceInformation makes
                // the same choice, so the opened URL and the shown offer price refer to the same
                // dialog.
                var url = DiscountAndUrlHelper.GetOfferUrl(_parameter.AppInformation, DaysLeft>0 ? Dialog.TrialExpiredSpecialOffer : FirstTimeDiscount ? Dialog.TrialSoonExpiringFirstTimeOfferSpecialOffer : Dialog.TrialSoonExpiringSpecialOffer, DaysLeft);
                if (!string.IsNullOrEmpty(url))
                {
                    AlbeLix.Helper.InternetHelper.OpenUrl(url);
                }
            }
            // The screen closes after every buy click, whether or not a URL was opened.
            Close();
        }

        /// <inheritdoc />
        protected override void LanguageChanged(AbLanguage.Model.LanguageMeta newLanguage)
        {
            // Each text that reads a translation is announced again so bindings fetch it in the
            // new language. ButtonStyle is left out because it does not read Language.
            InvokePropertyChanged(nameof(DaysLeftText));
            InvokePropertyChanged(nameof(Title));
            InvokePropertyChanged(nameof(Paragraph1Part1Text));
            InvokePropertyChanged(nameof(Paragraph1Part2Text));
            InvokePropertyChanged(nameof(Paragraph1Part3Text));
        }

        /// <inheritdoc />
        protected override void RetrievePriceInformation()
        {
            // A positive override price skips all network calls. CurrentPrice is set while
            // DefaultPrice stays 0, so IsPriceOffer stays false and Discount stays 0.
            if (_parameter.OverridePrice > 0)
            {
                CurrentPrice = _parameter.OverridePrice;
                return;
            }

            // The task is started without being awaited, so the property changes below are raised
            // from a thread-pool thread.
            Task.Run(async () => 
            {
                try
                {
                    _priceInformationResponse = await DiscountAndUrlHelper.GetPriceInformationAsync(_parameter.AppInformation);
                }
                catch (Exception e)
                {
                    // A failed default-price request is only logged. The response then stays null,
                    // which also skips the offer request below.
                    _log?.Error("Error while retrieving default price", e);
                }

                try
                {
                    // Offer prices are requested only when the product has no plus version.
                    if (_priceInformationResponse != null && !_priceInformationResponse.HasPlusVersion)
                    {
                        _offerPriceInformationResponse = await DiscountAndUrlHelper.GetOfferPriceInformationAsync(_parameter.AppInformation, DaysLeft > 0 ? Dialog.TrialExpiredSpecialOffer : FirstTimeDiscount ? Dialog.TrialSoonExpiringFirstTimeOfferSpecialOffer : Dialog.TrialSoonExpiringSpecialOffer);
                    }
                }
                catch (Exception e)
                {
                    _log?.Error("Error while retrieving current price", e);
                }

                // set price viewmodel properties separately to have other properties enabled independent of each other
                if (_priceInformationResponse != null)
                {
                    DefaultPrice = GetPriceForLicenseType(_priceInformationResponse.LicenseTypePriceInfo, LicenseType.SubscriptionYearly);
                }
                // The two prices are set independently. Without an offer, CurrentPrice copies
                // DefaultPrice (both 0 if both requests failed), which keeps IsPriceOffer false.
                // With a default of 50 and an offer of 40, IsPriceOffer becomes true.
                if (_offerPriceInformationResponse != null)
                {
                    CurrentPrice = GetPriceForLicenseType(_offerPriceInformationResponse.LicenseTypePriceInfo, LicenseType.SubscriptionYearly);
                }
                else
                {
                    CurrentPrice = DefaultPrice;
                }

                InvokePropertyChanged(nameof(IsPriceOffer));
                // Discount reads the offer response field directly, so its change is raised by
                // hand here, together with the paragraph texts that depend on title, discount and
                // price.
                InvokePropertyChanged(nameof(Discount));

                InvokePropertyChanged(nameof(Paragraph1Part1Text));
                InvokePropertyChanged(nameof(Paragraph1Part2Text));
                InvokePropertyChanged(nameof(Paragraph1Part3Text));
            });
        }
    }
}
