/*
 * Base for the trial screens: it turns a TrialScreenParameter into translated texts, icons and day
 * counts, and provides the shared buy and pricing flow. Subclasses supply the dialog type and
 * telemetry actions. The dialog type chooses the offer looked up and the link opened, and together
 * with DaysLeft it decides, through GetValueForTrialContext, which title and introduction keys
 * apply. The constructor starts price retrieval, whose background task later re-notifies the
 * price-dependent properties, while LanguageChanged re-notifies the translated ones.
 */
using System.Windows;
using AlbeLix.Helper;
using MinoDor.Helper;
using MinoDor.Model.Enums;
using MinoDor.Model.Pricing.Remote.Enums;
using MinoDor.Model.Pricing.Remote.Models;
using MinoDor.Model.TrialScreen;
using AbLanguage.Model;
using AbLog.Commons.Interfaces;
using AbTelemetry;
using System;
using System.Threading.Tasks;

namespace MinoDor.ViewModel.ViewModels
{
    public abstract class TrialScreenViewModel : PriceInformationBaseViewModel
    {
        /// <summary>
        /// Resource key used for a feature icon whenever the parameter gives no icon key.
        /// </summary>
        private const string _fallbackFeatureIconKey = "FallbackFeatureIcon";
        protected readonly TrialScreenParameter _parameter;
        /// <summary>
        /// Read by Buy, RetrievePriceInformation and GetValueForTrialContext. Only
        /// TrialFunctionUpgrade changes which value GetValueForTrialContext returns.
        /// </summary>
        protected abstract Dialog _trialDialogType { get; }

        public abstract string TelemetryClickEventAction { get; }
        public abstract string TelemetryShownEventAction { get; }

        /// <summary>
        /// Translation key for FeatureIntroText; its template receives the app title or name as
        /// {0}.
        /// </summary>
        protected virtual string _featureIntroKey => "MinoDor.TrialScreen.FeatureIntroTemplate";
        /// <summary>
        /// Label sent with the click telemetry in Buy; null unless a subclass overrides it.
        /// </summary>
        public virtual string TelemetryEventLabel => null;

        #region Properties
        /// <summary>
        /// Each feature name and description is the translation of the parameter's key, looked up
        /// anew on every read.
        /// </summary>
        public string Feature1 => Language.GetTranslation(_parameter.Feature1Key);
        public string Feature2 => Language.GetTranslation(_parameter.Feature2Key);
        public string Feature3 => Language.GetTranslation(_parameter.Feature3Key);
        public string Feature4 => Language.GetTranslation(_parameter.Feature4Key);
        public string Feature1Description => Language.GetTranslation(_parameter.Feature1DescriptionKey);
        public string Feature2Description => Language.GetTranslation(_parameter.Feature2DescriptionKey);
        public string Feature3Description => Language.GetTranslation(_parameter.Feature3DescriptionKey);
        public string Feature4Description => Language.GetTranslation(_parameter.Feature4DescriptionKey);

        /// <summary>
        /// FindResource throws when no resource matches, so a null key falls back to the fallback
        /// icon key, which must then exist in the application resources.
        /// </summary>
        public object Feature1Icon => Application.Current.FindResource(_parameter.Feature1IconKey ?? _fallbackFeatureIconKey);
        public object Feature2Icon => Application.Current.FindResource(_parameter.Feature2IconKey ?? _fallbackFeatureIconKey);
        public object Feature3Icon => Application.Current.FindResource(_parameter.Feature3IconKey ?? _fallbackFeatureIconKey);
        public object Feature4Icon => Application.Current.FindResource(_parameter.Feature4IconKey ?? _fallbackFeatureIconKey);

        /// <summary>
        /// TryFindResource returns null when the resource is missing, so these fixed icons can be
        /// null.
        /// </summary>
        public object FallbackFeature1Icon => Application.Current.TryFindResource("FreeSupportFeatureIcon");
        public object FallbackFeature2Icon => Application.Current.TryFindResource("NoTimeLimitFeatureIcon");
        public object FallbackFeature3Icon => Application.Current.TryFindResource("NoFeatureLimitFeatureIcon");

        /// <summary>
        /// This is used to set a state for the style of the feature/title box border.
        /// </summary>
        public TrialFeatureState FeatureState => DaysLeft > 0
            ? TrialFeatureState.Active
            : TrialFeatureState.Inactive;

        /// <summary>
        /// The assigned number of days a user can use the trial. (Displayed with <see cref="MaxDaysText"/>)
        /// </summary>
        public int MaxDays => _parameter.MaxDays;

        /// <summary>
        /// Displays <see cref="MaxDays"/> with a translation, e.g. "14-day trial".
        /// </summary>
        public string MaxDaysText => string.Format(Language.GetTranslation("MinoDor.TrialScreen.MaxDaysTemplate"), MaxDays);
        

        /// <summary>
        /// The number of days a user has remaining in their trial. (Displayed with <see cref="DaysLeftText"/>)
        /// </summary>
        public int DaysLeft => _parameter.DaysLeft;

        /// <summary>
        /// Displays <see cref="DaysLeft"/> with a translation, e.g. "1 day remaining"
        /// </summary>
        public string DaysLeftText => DaysLeft > 0 
            ? string.Format(Language.GetTranslation("MinoDor.TrialScreen.RemainingDaysTemplate"), DaysLeft) 
            : Language.GetTranslation("MinoDor.TrialScreen.Expired");

        /// <summary>
        /// Displays days passed since trial start.
        /// </summary>
        public int DaysPassed => MaxDays - DaysLeft;

        /// <summary>
        /// The current discount amount (<see cref="OfferPriceInformationResponse.Discount"/>).
        /// </summary>
        public int Discount => _offerPriceInformationResponse?.Discount ?? 0;

        /// <summary>
        /// A introduction text to remind users of an app's key features. Is meant to be followed up by descriptions.
        /// </summary>
        public string FeatureIntroText
        {
            // The template's {0} receives the title, or the app name when the title is blank.
            get
            {
                string appTitleOrName = GetAppTitleOrName();
                return string.Format(Language.GetTranslation(_featureIntroKey), appTitleOrName);
            }
        }

        /// <summary>
        /// Visibility for <see cref="IntroductionText"/>.
        /// </summary>
        public Visibility IntroductionTextVisibility
        {
            // IntroductionText never returns null, so Trim always has a string to work on.
            // Whitespace-only text collapses the element.
            get { return string.IsNullOrEmpty(IntroductionText.Trim()) ? Visibility.Collapsed : Visibility.Visible; }
        }

        /// <summary>
        /// Additional text. (Displayed with <see cref="TrialScreenParameter.OptionalIntroductionKey"/>)
        /// </summary>
        public string AdditionalText
        {
            get
            {
                // Translated from the parameter's optional key on every read. It is re-notified
                // both on a language change and after price retrieval.
                return Language.GetTranslation(_parameter.OptionalIntroductionKey);
            }
        }

        /// <summary>
        /// Depending on the trial's state and the passed parameter <see cref="_parameter"/>, some more information about using the trial version or the general advantages of the app are shown.
        /// </summary>
        public string IntroductionText
        {
            get
            {
                // The key is chosen by DaysLeft and the dialog type, e.g. 3 days left on the
                // function-upgrade screen with a function-limitation key set uses that key, while
                // 0 days left uses the trial-over key.
                string key = GetValueForTrialContext(
                    trialRunningValue: _parameter.TrialRunningIntroductionKey,
                    trialExpiredValue: _parameter.TrialOverIntroductionKey,
                    functionLimitationValue: _parameter.FunctionLimitationIntroductionKey);
                string translated = Language.GetTranslation(key);

                // A null or empty translation falls back to a fixed running-screen text, whatever
                // the trial state. If that is null too, the result becomes an empty string.
                if (string.IsNullOrEmpty(translated)) translated = Language.GetTranslation("MinoDor.TrialRunningScreen.AdditionalText");

                return translated ?? string.Empty;
            }
        }

        /// <summary>
        /// Depending on the set parameter's keys in <see cref="TrialScreenParameter"/>, a box title is presented.
        /// </summary>
        public string TitleText
        {
            get
            {
                // The parameter's optional title keys are tried first.
                string key = GetValueForTrialContext(
                    trialRunningValue: _parameter.OptionalTrialRunningTitleKey,
                    trialExpiredValue: _parameter.OptionalTrialOverTitleKey,
                    functionLimitationValue: _parameter.OptionalFunctionLimitationTitleKey);
                string translated = Language.GetTranslation(key);

                if (string.IsNullOrEmpty(translated))
                {
                    // The fallback templates follow the same positional rule: running, over, then
                    // function limitation.
                    key = GetValueForTrialContext(
                        "MinoDor.TrialRunningScreen.TitleTemplate",
                        "MinoDor.TrialOverScreen.TitleTemplate",
                        "MinoDor.TrialFunctionLimitationScreen.TitleTemplate");
                    translated = Language.GetTranslation(key);
                }

                string appTitleOrName = GetAppTitleOrName();
                // The template receives {0} as the app title or name and {1} as MaxDays, so a
                // 14-day trial puts 14 wherever {1} appears.
                return string.Format(translated, appTitleOrName, MaxDays);
            }
        }

        public string NoThanksText
        {
            get
            {
                // Whitespace counts as missing here, unlike the null-or-empty check in
                // IntroductionText.
                string translated = Language.GetTranslation(_parameter.OptionalNoThanksCaptionKey); // e.g. "No thanks"

                if (string.IsNullOrWhiteSpace(translated))
                {
                    translated = Language.GetTranslation("MinoDor.TrialRunningScreen.NotBuy1");
                    string not2 = Language.GetTranslation("MinoDor.TrialRunningScreen.NotBuy2");
                    if (!string.IsNullOrWhiteSpace(not2))
                    {
                        // The two parts are joined by " - ", e.g. "A" and "B" give "A - B". A
                        // blank second part leaves only the first.
                        translated = $"{translated} - {not2}";
                    }
                }

                return translated;
            }
        }
        #endregion

        protected TrialScreenViewModel(TrialScreenParameter parameter, IAbLog log = null)
            : base(log, parameter)
        {
            // Set before RetrievePriceInformation, which reads OverridePrice and AppInformation
            // straight away.
            _parameter = parameter;
            RetrievePriceInformation();
        }

        protected override void LanguageChanged(LanguageMeta newLanguage)
        {
            // Each language-dependent text is re-notified so bindings re-read it in the new
            // language.
            InvokePropertyChanged(nameof(TitleText));
            InvokePropertyChanged(nameof(IntroductionTextVisibility));
            InvokePropertyChanged(nameof(IntroductionText));
            InvokePropertyChanged(nameof(AdditionalText));
            InvokePropertyChanged(nameof(MaxDaysText));
            InvokePropertyChanged(nameof(DaysLeftText));

            InvokePropertyChanged(nameof(FeatureIntroText));
            InvokePropertyChanged(nameof(Feature1));
            InvokePropertyChanged(nameof(Feature1Description));
            InvokePropertyChanged(nameof(Feature2));
            InvokePropertyChanged(nameof(Feature2Description));
            InvokePropertyChanged(nameof(Feature3));
            InvokePropertyChanged(nameof(Feature3Description));
            InvokePropertyChanged(nameof(Feature4));
            InvokePropertyChanged(nameof(Feature4Description));
        }

        protected override void Buy(object obj)
        {
            // The subclass's click action and TelemetryEventLabel are logged before any link
            // opens.
            AbTelemetryFacade.AddLocalEventTelemetry("limitation_screens", TelemetryClickEventAction, TelemetryEventLabel);

            // An override link takes precedence over the offer URL for _trialDialogType. An empty
            // offer URL opens nothing, and Close runs either way.
            if (!string.IsNullOrEmpty(_parameter.OverrideWebsiteLink))
            {
                InternetHelper.OpenUrl(_parameter.OverrideWebsiteLink);
            }
            else
            {
                string offerLink = DiscountAndUrlHelper.GetOfferUrl(_parameter.AppInformation, _trialDialogType);
                if (!string.IsNullOrEmpty(offerLink))
                {
                    InternetHelper.OpenUrl(offerLink);
                }
            }

            Close();
        }

        protected override void RetrievePriceInformation()
        {
            // A positive override price skips both fetches. DefaultPrice stays unset here, and
            // none of the notifications at the end of the task are raised.
            if (_parameter.OverridePrice > 0)
            {
                CurrentPrice = _parameter.OverridePrice;
                return;
            }

            // Not awaited: construction finishes before prices arrive, and the notifications are
            // raised later from a thread-pool thread.
            Task.Run(async () =>
            {
                try
                {
                    // The offer is looked up under the subclass's dialog type. Each fetch is
                    // guarded separately, so a failure is logged and the next step still runs.
                    _offerPriceInformationResponse = await DiscountAndUrlHelper.GetOfferPriceInformationAsync(_parameter.AppInformation, _trialDialogType);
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
                    // Both prices come from the yearly-subscription entry of their response.
                    DefaultPrice = GetPriceForLicenseType(_priceInformationResponse.LicenseTypePriceInfo, LicenseType.SubscriptionYearly);
                }

                if (_offerPriceInformationResponse != null)
                {
                    CurrentPrice = GetPriceForLicenseType(_offerPriceInformationResponse.LicenseTypePriceInfo, LicenseType.SubscriptionYearly);
                }
                else
                {
                    // Without an offer response, the current price equals DefaultPrice, which
                    // keeps its earlier value if the default fetch also failed.
                    CurrentPrice = DefaultPrice;
                }

                InvokePropertyChanged(nameof(IsPriceOffer));
                InvokePropertyChanged(nameof(AdditionalText));
                // Discount reads the offer response, so it can change once that response is
                // stored.
                InvokePropertyChanged(nameof(Discount));
            });
        }

        private string GetAppTitleOrName()
        {
            // A null, empty or whitespace title is replaced by AppName.
            string appTitleOrName = _parameter.AppInformation.Title;
            if (string.IsNullOrWhiteSpace(appTitleOrName)) appTitleOrName = _parameter.AppInformation.AppName;
            return appTitleOrName;
        }

        /// <summary>
        /// DaysLeft above 0 counts as running; zero or negative counts as over and returns
        /// trialExpiredValue whatever the dialog type. While running on the function-upgrade
        /// dialog, a functionLimitationValue other than default wins; otherwise trialRunningValue
        /// is returned. For strings, default is null, so an empty string still counts as set and is
        /// returned.
        /// </summary>
        private T GetValueForTrialContext<T>(T trialRunningValue, T trialExpiredValue, T functionLimitationValue = default)
        {
            if (DaysLeft > 0)
            { // Trial is still running
                if (_trialDialogType == Dialog.TrialFunctionUpgrade && !Equals(functionLimitationValue, default(T)))
                {
                    return functionLimitationValue;
                }
                else
                {
                    return trialRunningValue;
                }
            }
            else
            { // Trial over
                return trialExpiredValue;
            }
        }
    }
}
