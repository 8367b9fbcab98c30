using System;
using System.Globalization;
using System.Windows.Input;
using AlbeLix.Commands;
using AlbeLix.Helper;
using AlbeLix.ViewModels;
using MinoDor.Model.Interfaces;
using MinoDor.Model.Pricing.Remote.Enums;
using MinoDor.Model.Pricing.Remote.Models;
using AbLanguage;
using AbLanguage.Model;
using AbLog.Commons.Interfaces;

namespace MinoDor.ViewModel.ViewModels
{
    /// <summary>
    /// Base ViewModel for views showing price information.
    /// </summary>
    public abstract class PriceInformationBaseViewModel : BaseViewModel
    {
        private Language _language;
        private double _currentPrice = 0;
        private double _defaultPrice = 0;
        /// <summary>
        /// The language for the application. The Language object is mandatory.
        /// </summary>
        public Language Language
        {
            get => _language;
            // The old language is unsubscribed before the new one is subscribed. A replaced
            // Language then stops calling LanguageChanged, and assigning the same instance again
            // leaves one subscription.
            set
            {
                if (_language != null)
                {
                    _language.LanguageChanged -= LanguageChanged;
                }

                _language = value;

                if (_language != null)
                {
                    _language.LanguageChanged += LanguageChanged;
                }
            }
        }

        /// <summary>
        /// Returns the price based on the LicenseType.SubscriptionYearly.
        /// </summary>
        public double CurrentPrice
        {
            get => _currentPrice;
            set
            {
                SetProperty(ref _currentPrice, value);
                // IsPriceOffer depends on both prices, so each setter re-raises it. For example,
                // 39 against 49 gives true, while 49 against 49, or either price at 0, gives
                // false.
                InvokePropertyChanged(nameof(IsPriceOffer));
            }

        }

        /// <summary>
        /// Returns the default price based on the LicenseType.SubscriptionYearly.
        /// </summary>
        public double DefaultPrice
        {
            get => _defaultPrice;
            set
            {
                SetProperty(ref _defaultPrice, value);
                InvokePropertyChanged(nameof(IsPriceOffer));
            }

        }

        /// <summary>
        /// Returns true when offer price is available (> 0 && != defaultprice)
        /// </summary>
        public bool IsPriceOffer => CurrentPrice != 0 && DefaultPrice != 0 && CurrentPrice != DefaultPrice;

        /// <summary>
        /// Command to handle the buy request.
        /// </summary>
        public ICommand BuyCommand { get; }

        /// <summary>
        /// Command to close the view.
        /// </summary>
        public ICommand CloseCommand { get; }

        /// <summary>
        /// Event that indicates a close request
        /// </summary>
        public event EventHandler OnClose;
        
        /// <summary>
        /// Culture used to format prices.
        /// </summary>
        protected CultureInfo _cultureInfo = new CultureInfo("de-DE");
        /// <summary>
        /// Logger if any.
        /// </summary>
        protected readonly IAbLog? _log;
        /// <summary>
        /// The price information parameter.
        /// </summary>
        protected readonly IPriceInformation _priceInformation;
        /// <summary>
        /// The retrieved offer price information.
        /// </summary>
        protected OfferPriceInformationResponse _offerPriceInformationResponse;
        /// <summary>
        /// The retrieved default price information.
        /// </summary>
        protected PriceInformationResponse _priceInformationResponse;

        /// <summary>
        /// Constructor
        /// </summary>
        public PriceInformationBaseViewModel(IAbLog? log, IPriceInformation parameter)
        {
            // The parameter, its AppInformation and its Language are checked before anything is
            // stored, and derived view models read them without null checks.
            Guard.ThrowIfNull(parameter, nameof(parameter));
            Guard.ThrowIfNull(parameter.AppInformation, nameof(parameter.AppInformation));
            Guard.ThrowIfNull(parameter.Language, nameof(parameter.Language));

            _log = log;
            _priceInformation = parameter;

            // This is assigned through the property so the LanguageChanged subscription is made.
            Language = _priceInformation.Language;

            InitCultureInfo();

            // The delegate binds to the derived Buy override even though it is created in the base
            // constructor.
            BuyCommand = new RelayCommand(Buy);
            CloseCommand = new RelayCommand(Close);
        }

        /// <summary>
        /// Returns the EUR price for the given license type.
        /// </summary>
        protected static double GetPriceForLicenseType(LicenseTypePriceInfo info, LicenseType licenseType)
        {
            // Only EUR prices are read. An unknown license type throws NotSupportedException, and
            // info must not be null.
            return licenseType switch
            {
                LicenseType.CurrentVersion => info.CurrentVersion.EUR,
                LicenseType.SubscriptionYearly => info.SubscriptionYearly.EUR,
                LicenseType.Lifetime => info.Lifetime.EUR,
                _ => throw new NotSupportedException("Unknown pricing license type provided"),
            };
        }

        /// <summary>
        /// Buy implementation here.
        /// </summary>
        /// <param name="obj"> Is null here.</param>
        protected abstract void Buy(object obj);

        /// <summary>
        /// Language changed implementation here.
        /// </summary>
        /// <param name="newLanguage">The new language.</param>
        protected abstract void LanguageChanged(LanguageMeta newLanguage);

        /// <summary>
        /// Retrieves the price information.
        /// </summary>
        protected abstract void RetrievePriceInformation();

        private void InitCultureInfo()
        {
        }

        /// <summary>
        /// Call the event to close the user control.
        /// </summary>
        protected void Close(object obj)
        {
            Close();
        }

        /// <summary>
        /// Call the event to close the user control.
        /// </summary>
        // ReSharper disable once TooManyChainedReferences
        protected void Close()
        {
            // This does nothing when no one is subscribed.
            OnClose?.Invoke(this, EventArgs.Empty);
        }
    }
}
