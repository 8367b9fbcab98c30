using System;
using System.Windows;
using System.Windows.Input;
using AlbeLix.Commands;
using AlbeLix.Models;
using MinoDor;

namespace HackCheck.ViewModel.ViewModels.Notifications
{
    /// <summary>
    /// <c>TrialNotificationViewModel</c> is the view-model behind the tray notification
    /// that shows the remaining trial days.
    /// </summary>
    /// <remarks>
    /// Two commands are relevant:
    /// <list type="bullet">
    ///   <item><description><see cref="ClosePopupCommand"/>: Closes the notification.</description></item>
    ///   <item><description><see cref="OpenApplicationCommand"/>: Opens the application and the trial screen.</description></item>
    /// </list>
    /// Exposes localized strings <see cref="Text"/> and <see cref="Subtext"/> and the Lanvenex /
    /// promotion flags.
    /// </remarks>
    internal class TrialNotificationViewModel
    {
        /// <summary>
        /// The number of remaining trial days.
        /// </summary>
        private readonly int _daysLeft;

        /// <summary>
        /// Gets a value indicating whether the current version is a Lanvenex version.
        /// </summary>
        /// <value>
        /// <c>true</c> if the current version is a Lanvenex version, otherwise <c>false</c>.
        /// </value>
        public bool IsLanvenex => App.IsLanvenex;

        /// <summary>
        /// Gets a value indicating whether the application is currently running in promotion mode.
        /// </summary>
        /// <value>
        /// <c>true</c> if the application is in promotion mode; otherwise, <c>false</c>.
        /// </value>
        public bool IsPromotionVersion => AbstractApplication.AppInformation.Purpose == Purpose.Promotion;

        /// <summary>
        /// Gets the localized "trial notification" header text.
        /// Resolved from AbLanguage by key <c>HackCheck.Notification.Trial.Title</c>.
        /// </summary>
        /// <value>
        /// The resolved translation string for the current culture.
        /// </value>
        public string Text => AbstractApplication.Language.GetTranslation( "HackCheck.Notification.Trial.Title" );

        /// <summary>
        /// Gets the body text of the notification. Contains a <c>{0}</c> placeholder for the
        /// remaining-days value supplied at construction time. Resolved from AbLanguage by
        /// key <c>HackCheck.Notification.Trial.Description</c>.
        /// </summary>
        /// <value>
        /// The resolved translation string with the day count already formatted in.
        /// </value>
        public string Subtext => string.Format( AbstractApplication.Language.GetTranslation( "HackCheck.Notification.Trial.Description" ), this._daysLeft );

        /// <summary>
        /// Gets the command used to close the popup.
        /// </summary>
        public ICommand ClosePopupCommand { get; }

        /// <summary>
        /// Gets the command that opens the application.
        /// </summary>
        public ICommand OpenApplicationCommand { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TrialNotificationViewModel" /> class.
        /// </summary>
        public TrialNotificationViewModel( int daysLeft )
        {
            // The day count is fixed at construction; Subtext formats it into the translation on
            // every read, for example 5 gives "... 5 ...".
            this._daysLeft = daysLeft;
            // This class does not derive from BaseViewModel and raises no change notifications, so
            // a language switch is not reflected until the view re-reads its bindings.
            this.ClosePopupCommand = new RelayCommand( this.CloseView );
            this.OpenApplicationCommand = new RelayCommand( this.OpenApplication );
        }

        /// <summary>
        /// Closes the popup view.
        /// </summary>
        /// <param name="obj">
        /// The object.
        /// </param>
        public void CloseView( object obj )
        {
            // Errors from the notification manager are logged and swallowed so a close click never
            // propagates an exception.
            try
            {
                AbstractApplication.NotificationManager.ClearCurrentNotification();
            }
            catch ( Exception e )
            {
                AbstractApplication.Log?.Error( "Error while closing tray popup", e );
            }
        }

        /// <summary>
        /// Opens the application on the overview and requests the trial view.
        /// </summary>
        private void OpenApplication( object obj )
        {
            // The overview is shown first, then the trial screen is requested on the running App
            // instance; the cast fails if Application.Current is not App.
            App.HackCheckBaseViewModel.ShowOverview();
            ( ( App )Application.Current ).ShowTrialScreenFromExternal( true );
        }
    }
}
