using System;
using System.Windows.Input;
using AlbeLix.Commands;
using AlbeLix.Models;
using AlbeLix.ViewModels;
using MinoDor;

namespace HackCheck.ViewModel.ViewModels.Notifications
{
    /// <summary>
    /// <c>NoConnectionViewModel</c> is the view-model behind the tray notification
    /// that reports a missing internet connection.
    /// </summary>
    /// <remarks>
    /// It exposes:
    /// <list type="bullet">
    ///   <item><description><see cref="UpdateNotify"/>: Always <c>true</c>.</description></item>
    ///   <item><description><see cref="ClosePopupCommand"/>: Dismisses the popup.</description></item>
    ///   <item><description><see cref="IsLanvenex"/>: Flag indicating a Lanvenex edition of the app.</description></item>
    ///   <item><description><see cref="IsPromotionVersion"/>: Flag indicating a promotion build of the app.</description></item>
    ///   <item><description><see cref="Description"/>: Localized "no internet" message.</description></item>
    /// </list>
    /// </remarks>
    public class NoConnectionViewModel : BaseViewModel
    {
        /// <summary>
        /// Gets a value indicating whether update notifications should be shown.
        /// </summary>
        public bool UpdateNotify => true;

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
        /// Gets the localized no-connection message.
        /// </summary>
        /// <value>
        /// The message, formatted with the application name.
        /// </value>
        public string Description => string.Format( AbstractApplication.Language.GetTranslation( "HackCheck.Notification.NoConnection.Description" ), AbstractApplication.AppInformation.AppName );

        /// <summary>
        /// Gets the command used to close the popup.
        /// </summary>
        public ICommand ClosePopupCommand { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="NoConnectionViewModel" /> class.
        /// </summary>
        public NoConnectionViewModel()
        {
            // The parameter passed by the view is ignored; the command only clears whatever
            // notification is current.
            this.ClosePopupCommand = new RelayCommand( this.CloseView );
        }

        /// <summary>
        /// Closes the popup view.
        /// </summary>
        /// <param name="obj">
        /// The object.
        /// </param>
        public void CloseView( object obj )
        {
            // Closing is called from a view command, so any failure from the notification manager
            // is logged and swallowed rather than allowed to reach the UI.
            try
            {
                AbstractApplication.NotificationManager.ClearCurrentNotification();
            }
            catch ( Exception e )
            {
                // Log may be null, in which case the error is dropped silently.
                AbstractApplication.Log?.Error( "Error while closing tray popup", e );
            }
        }
    }
}
