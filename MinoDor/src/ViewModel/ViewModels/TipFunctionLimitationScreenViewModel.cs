/*
 * Supplies the texts and buy action for a screen about a locked function, with prices looked up
 * under Dialog.DonationFunctionUpgrade. The constructor stores the parameter and then starts price
 * retrieval. Retrieval either takes a positive override price directly, or fetches offer and
 * default prices on a background task and then raises change notifications so bindings re-read the
 * texts. DescriptionText and DonationText are rebuilt from translations on every read, and
 * LanguageChanged re-notifies them. Buy logs a click, opens a link and closes the screen.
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
    public class TipFunctionLimitationScreenViewModel : PriceInformationBaseViewModel
    {
        private readonly TipScreenParameter _parameter;

        public TipFunctionLimitationScreenViewModel(TipScreenParameter parameter, IAbLog log = null) : base(log, parameter)
        {
            // Must be assigned before RetrievePriceInformation runs, because that method reads
            // OverridePrice and AppInformation from it straight away.
            _parameter = parameter;

            RetrievePriceInformation();
        }

        public string Feature1 => _parameter.Feature1Key;

        public string Feature2 => _parameter.Feature2Key;

        public string Feature3 => _parameter.Feature3Key;

        public string DescriptionText
        {
            get
            {
                string translation = Language.GetTranslation("MinoDor.TipFunctionLimitationScreen.FunctionLocked");
                // Both the template and the app title must be non-empty. The null-conditional
                // chain returns null, rather than throwing, when the parameter or its
                // AppInformation is missing.
                if (!string.IsNullOrEmpty(translation) && !string.IsNullOrEmpty(_parameter?.AppInformation?.Title))
                {
                    string title = _parameter.AppInformation.Title;
                    // Year is appended only when positive: a title with Year 0 stays as it is,
                    // while a positive Year is added after a space.
                    if (_parameter.AppInformation.Year > 0)
                    {
                        title += " " + _parameter.AppInformation.Year;
                    }

                    return string.Format(translation, title);
                }

                return null;
            }
        }

        public string DonationText
        {
            get
            {
                string translation = Language.GetTranslation("MinoDor.TipFunctionLimitationScreen.Donation");
                // A CurrentPrice of zero or less yields null, so the text stays empty until a
                // positive price is set.
                if (!string.IsNullOrEmpty(translation) && CurrentPrice > 0)
                {
                    // "C" formats the price as currency under _cultureInfo, e.g. 19.99 under an
                    // en-US culture gives "$19.99", which fills the template's {0}.
                    translation = string.Format(translation, CurrentPrice.ToString("C", _cultureInfo));
                    return translation;
                }
                else
                    return null;
            }
        }

        public string FunctionLimitationTelemetryKey => _parameter.FunctionLimitationTelemetryKey;

        protected override void Buy(object obj)
        {
            // The click is recorded before any link opens, with FunctionLimitationTelemetryKey as
            // the label.
            AbTelemetryFacade.AddLocalEventTelemetry("limitation_screens", "tiptrial_functionlimitation_clicked", FunctionLimitationTelemetryKey);

            // A non-empty override link wins over the offer URL. An empty offer URL opens nothing,
            // but the screen still closes.
            if (!string.IsNullOrEmpty(_parameter.OverrideWebsiteLink))
            {
                InternetHelper.OpenUrl(_parameter.OverrideWebsiteLink);
            }
            else
            {
                string offerLink = DiscountAndUrlHelper.GetOfferUrl(_parameter.AppInformation, Dialog.DonationFunctionUpgrade);
                if (!string.IsNullOrEmpty(offerLink))
                {
                    InternetHelper.OpenUrl(offerLink);
                }
            }

            Close();
        }

        protected override void LanguageChanged(LanguageMeta newLanguage)
        {
            InvokePropertyChanged(nameof(DescriptionText));
            InvokePropertyChanged(nameof(DonationText));
        }

        protected override void RetrievePriceInformation()
        {
            // A positive override price is used as-is: no fetch happens, DefaultPrice is not set
            // here, and none of the notifications at the end of the task are raised.
            if (_parameter.OverridePrice > 0)
            {
                CurrentPrice = _parameter.OverridePrice;
                return;
            }

            // The task is not awaited, so the constructor returns before prices arrive, and the
            // notifications below fire later from a thread-pool thread.
            Task.Run(async () =>
            {
               try
               {
                   // Each fetch has its own try, so a failed offer lookup is logged and the
                   // default lookup still runs. A field whose fetch failed keeps its earlier
                   // value.
                   _offerPriceInformationResponse = await DiscountAndUrlHelper.GetOfferPriceInformationAsync(_parameter.AppInformation, Dialog.DonationFunctionUpgrade);
               }
               catch(Exception ex)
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
                   // Both prices are taken from the yearly-subscription entry of their response.
                   DefaultPrice = GetPriceForLicenseType(_priceInformationResponse.LicenseTypePriceInfo, LicenseType.SubscriptionYearly);
               }

               if (_offerPriceInformationResponse != null)
               {
                   CurrentPrice = GetPriceForLicenseType(_offerPriceInformationResponse.LicenseTypePriceInfo, LicenseType.SubscriptionYearly);
               }
               else
               {
                   // Without an offer response, the current price mirrors the default one, e.g. a
                   // default of 49 gives CurrentPrice 49. If the default fetch failed too, it
                   // copies whatever DefaultPrice already held.
                   CurrentPrice = DefaultPrice;
               }

               InvokePropertyChanged(nameof(IsPriceOffer));
               InvokePropertyChanged(nameof(DescriptionText));
               InvokePropertyChanged(nameof(DonationText));
           });
        }
    }
}
