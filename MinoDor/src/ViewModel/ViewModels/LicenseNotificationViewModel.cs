using System.Windows;
using System.Windows.Input;
using AlbeLix.Commands;
using MinoDor.Helper;
using MinoDor.Model.LicenseScreen;
using MinoDor.Model.Pricing.Remote.Enums;
using AbNotification.ViewModel.ViewModels;

namespace MinoDor.ViewModel.ViewModels
{
    /// <summary>
    /// ViewModel for the license notification
    /// </summary>
    public class LicenseNotificationViewModel : NotificationViewModel
    {
        private readonly LicenseScreenParameter _parameter;

        /// <summary>
        /// Number of days until the current license/trial version will expire
        /// </summary>
        public int DaysLeft => _parameter.DaysLeft;

        /// <summary>
        /// The button style to use
        /// </summary>
        public Style ButtonStyle
        {
            get
            {
                // Zero days selects the expired style. Any other value, negative ones included,
                // gets the normal style. A missing resource yields null.
                return Application.Current.TryFindResource(
                    DaysLeft == 0 ? "LicenseScreenExpiredButtonNotificationStyle" : "LicenseScreenButtonNotificationStyle"
                ) as Style;
            }
        }

        /// <summary>
        /// Command to handle the buy request.
        /// </summary>
        public ICommand BuyCommand { get; set; }

        /// <summary>
        /// Standard constructor
        /// </summary>
        public LicenseNotificationViewModel(LicenseScreenParameter parameter)
        {
            _parameter = parameter;
            // The parameter and its AppInformation must not be null, because the title is read
            // here at once.
            Title = _parameter.AppInformation.Title;
            IsCloseButtonVisible = true;
            BuyCommand = new RelayCommand(OnBuy);
        }
        
        /// <summary>
        /// Returns the days left text, depending on the number of days (DaysLeft).
        /// </summary>
        public string DaysLeftText
        {
            get
            {
                // 0 and 1 get their own wording, and any other count, negative included, uses the
                // plural text. The resource must exist and hold a {0} slot, since a null format
                // string makes string.Format throw.
                var textKey = DaysLeft switch
                {
                    0 => "MinoDor.LicenseScreen.NoRemainingDays",
                    1 => "MinoDor.LicenseScreen.RemainingDay",
                    _ => "MinoDor.LicenseScreen.RemainingDays",
                };
                var text = Application.Current.TryFindResource(textKey) as string;

                return string.Format(text, DaysLeft);
            }
        }

        private void OnBuy(object obj)
        {
            AbTelemetry.AbTelemetryFacade.AddLocalEventTelemetry("limitation_screens", "license_clicked", false);

            // An override link takes precedence. Otherwise the offer URL is built, and nothing
            // opens when it comes back empty.
            if (!string.IsNullOrEmpty(_parameter.OverrideWebsiteLink))
            {
                AlbeLix.Helper.InternetHelper.OpenUrl(_parameter.OverrideWebsiteLink);
            }
            else
            {
                var url = DiscountAndUrlHelper.GetOfferUrl(_parameter.AppInformation, Dialog.TrialExpiredSpecialOffer, -1);
                if (!string.IsNullOrEmpty(url))
                {
                    AlbeLix.Helper.InternetHelper.OpenUrl(url);
                }
            }
        }
    }
}
