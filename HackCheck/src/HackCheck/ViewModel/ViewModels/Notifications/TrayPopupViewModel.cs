using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using AlbeLix.Commands;
using AlbeLix.Extensions.System.Threading.Tasks;
using AlbeLix.Models;
using AlbeLix.ViewModels;
using MinoDor;

namespace HackCheck.ViewModel.ViewModels.Notifications
{
    /// <summary>
    /// <c>TrayPopupViewModel</c> is the view-model behind the tray popup shown when a new
    /// breach has been found.
    /// </summary>
    /// <remarks>
    /// Exposed state:
    /// <list type="bullet">
    ///   <item><description><see cref="UpdateNotify"/>: Whether update notifications should be shown.</description></item>
    ///   <item><description><see cref="IsLanvenex"/>: Flag indicating a Lanvenex edition of the app.</description></item>
    ///   <item><description><see cref="IsPromotionVersion"/>: Flag indicating a promotion build of the app.</description></item>
    ///   <item><description><see cref="CheckingProccess"/>: Localized "checking in progress" label.</description></item>
    ///   <item><description><see cref="BreachMessage"/>: Localized label for the last breach date.</description></item>
    ///   <item><description><see cref="ShowAlarmsCommand"/>: Opens the overview.</description></item>
    ///   <item><description><see cref="ClosePopupCommand"/>: Close popup command.</description></item>
    /// </list>
    /// </remarks>
    public class TrayPopupViewModel : BaseViewModel
    {
        /// <summary>
        /// Nothing ever cancels this token, so the update loop runs for the lifetime of the
        /// process.
        /// </summary>
        private readonly CancellationToken _token;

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
        /// Gets the checking proccess message.
        /// </summary>
        /// <value>
        /// The checking proccess message.
        /// </value>
        public string CheckingProccess => string.Format( AbstractApplication.Language.GetTranslation( "HackCheck.CheckingProccess" ), AbstractApplication.AppInformation.AppName );

        /// <summary>
        /// Gets the breach message.
        /// </summary>
        /// <value>
        /// The breach message.
        /// </value>
        public string BreachMessage  => HackCheck.Model.Storage.StorageHelper.GetLastBreachDate().ToString( "dd'.'MM'.'yyyy" ) + " : " + AbstractApplication.Language.GetTranslation( "HackCheck.NewBreachFound" );

        /// <summary>
        /// Gets the command used to show the alarms.
        /// </summary>
        /// <value>
        /// The show alarms command.
        /// </value>
        public ICommand ShowAlarmsCommand { get; }

        /// <summary>
        /// Gets the <see cref="RelayCommand"/> to close the popup view.
        /// </summary>
        public ICommand ClosePopupCommand { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TrayPopupViewModel" /> class.
        /// </summary>
        public TrayPopupViewModel()
        {
            // The source is local and never kept, so no code can call Cancel on it; the loop in
            // UpdateCheck therefore never stops, and its Delay never throws.
            CancellationTokenSource source = new CancellationTokenSource();
            _token = source.Token;
            // StartNew with an async lambda returns a Task of Task; LogExceptions is attached to
            // the inner task so faults from the loop are logged instead of lost.
            Task.Factory.StartNew( () => this.UpdateCheck().LogExceptions( AbstractApplication.Log ) );
            this.ShowAlarmsCommand = new RelayCommand( this.ShowAlarm );
            this.ClosePopupCommand = new RelayCommand( this.CloseView );
            // This handler is never removed, so the language service keeps every created popup
            // view-model alive.
            AbstractApplication.Language.LanguageChanged += this.LanguageChanged;
        }

        /// <summary>
        /// Both labels are computed on every read, so raising PropertyChanged is enough for
        /// bindings to pick up the new translation.
        /// </summary>
        private void LanguageChanged( AbLanguage.Model.LanguageMeta newLanguage )
        {
            this.InvokePropertyChanged( "CheckingProccess" );
            this.InvokePropertyChanged( "BreachMessage" );
        }

        /// <summary>
        /// Shows the alarms.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void ShowAlarm( object obj )
        {
            // The command parameter is ignored; the popup is not closed here.
            App.HackCheckBaseViewModel.ShowOverview();
        }

        /// <summary>
        /// Closes the popup view.
        /// </summary>
        /// <param name="obj">
        /// The object.
        /// </param>
        public void CloseView( object obj )
        {
            // Failures while clearing the notification are logged and swallowed so a close click
            // cannot crash the UI.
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
        /// Periodically raises the change notification for <see cref="UpdateNotify"/>.
        /// </summary>
        /// <returns></returns>
        public async Task UpdateCheck()
        {
            // UpdateNotify is constant, so each pass only re-raises the notification to make
            // bindings re-read it every 5 seconds.
            while ( !this._token.IsCancellationRequested )
            {
                this.InvokePropertyChanged( "UpdateNotify" );
                // Passing the token would end the wait early with TaskCanceledException if
                // cancellation were ever requested.
                await Task.Delay( 5000, this._token );
            }
        }
    }
}
