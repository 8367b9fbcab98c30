using System;
using System.Windows.Input;
using AlbeLix.Commands;
using AlbeLix.Helper;
using AlbeLix.Models;
using AlbeLix.ViewModels;
using MinoDor;
using HackCheck.View.Views.Notifications;

namespace HackCheck.ViewModel.ViewModels.Notifications
{
    /// <summary>
    /// Owns its own popup view, created once in the constructor, and shows or clears it through the
    /// notification manager.
    /// </summary>
    public class PwnedMailPopupViewModel : BaseViewModel
    {
        /// <summary>
        /// One balloon instance is reused for every ShowView call on this view-model.
        /// </summary>
        private readonly PwnedMailPopup _balloon;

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
        /// Gets the breach message.
        /// </summary>
        /// <value>
        /// The breach message.
        /// </value>
        public string BreachMessage => HackCheck.Model.Storage.StorageHelper.GetLastBreachDate().ToString( "dd'.'MM'.'yyyy" ) + " : " + AbstractApplication.Language.GetTranslation( "HackCheck.NewBreachFound" );

        /// <summary>
        /// Gets the <see cref="RelayCommand"/> to close the popup view.
        /// </summary>
        public ICommand ClosePopupCommand { get; }

        /// <summary>
        /// Gets the ClosePopupNoMainWindowCommand command.
        /// </summary>
        public ICommand ClosePopupNoMainWindowCommand { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PwnedMailPopupViewModel" /> class.
        /// </summary>
        public PwnedMailPopupViewModel()
        {
            // The view receives this instance, so the view is built on the thread that constructs
            // the view-model.
            this._balloon = new PwnedMailPopup( this );
            // Both close commands clear the notification; this one also brings up the overview
            // first.
            this.ClosePopupCommand = new RelayCommand( this.ClosePopup );
            this.ClosePopupNoMainWindowCommand = new RelayCommand( this.ClosePopupNoMainWindow );
            // Never unsubscribed, so the language service keeps this instance alive.
            AbstractApplication.Language.LanguageChanged += this.LanguageChanged;
        }

        private void LanguageChanged( AbLanguage.Model.LanguageMeta newLanguage )
        {
            this.InvokePropertyChanged( "BreachMessage" );
        }

        /// <summary>
        /// Closes the popup.
        /// </summary>
        /// <param name="obj">The object.</param>
        public void ClosePopup( object obj )
        {
            // Overview is shown before the popup is cleared.
            App.HackCheckBaseViewModel.ShowOverview();
            this.CloseView();
        }

        /// <summary>
        /// Closes the popup no main window.
        /// </summary>
        /// <param name="obj">The object.</param>
        public void ClosePopupNoMainWindow( object obj )
        {
            this.CloseView();
        }

        /// <summary>
        /// Shows the popup view.
        /// </summary>
        public void ShowView( bool force )
        {
            try
            {
                // Unless force is set, the popup honours the user's start-notification setting.
                if( App.Settings.ShowStartNotification || force )
                {
                    // Notification windows must be added on the GUI thread, since ShowView may be
                    // called from background work.
                    ViewHelper.ExecuteOnGuiThread( () =>
                    {
                        // 4000 and 0 are passed through as the notification manager expects; their
                        // meaning is defined there.
                        AbstractApplication.NotificationManager.AddNotification( this._balloon, 4000, 0 );
                    } );
                }
            }
            catch ( Exception e )
            {
                // Only failures before the dispatch are caught here; an exception thrown inside
                // the GUI-thread callback is not reported through this catch.
                AbstractApplication.Log?.Error( "Error while showing alarm popup", e );
            }
        }

        /// <summary>
        /// Closes the popup view.
        /// </summary>
        public void CloseView()
        {
            try
            {
                AbstractApplication.NotificationManager.ClearCurrentNotification();
            }
            catch ( Exception e )
            {
                AbstractApplication.Log?.Error( "Error while closing alarm popup", e );
            }
        }
    }
}
