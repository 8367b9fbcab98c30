/*
 * Dialog that checks a serial number online for one application. A click on the activate button
 * lowercases the typed serial and starts CheckRegistration without awaiting it. CheckRegistration
 * calls LanvenexRegistration.SerialOnlineCheck and then either closes the dialog with DialogResult
 * true or writes a localized status text from the application resources. The abort button closes
 * the dialog with false. The application name is required, while the mail address and the logger
 * are stored as given, and the logger may be null.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using AlbeLix.Helper;
using MinoDor.Model.LanvenexRegistration;
using AbLog.Commons.Interfaces;

namespace MinoDor.View.Controls.LanveNexRegistration
{
    /// <summary>
    /// Interaction logic for LanvenexRegistrationWindow.xaml
    /// </summary>
    public partial class LanvenexRegistrationWindow
    {
        private readonly string _appName;
        private readonly string _userMailAddress;
        private readonly IAbLog _logger;

        /// <summary>
        /// Constructor to check the serial Pgy5
        /// </summary>
        /// <param name="applicationName">Applicationname</param>
        /// <param name="mailAddress">MailAddress to check serialnumber only (can be empty string)</param>
        /// <param name="logger">Logger if any</param>
        public LanvenexRegistrationWindow(string applicationName, string mailAddress, IAbLog logger)
        {
            // Checked before InitializeComponent, so a null or empty name throws before any UI is
            // built.
            if (string.IsNullOrEmpty(applicationName)) throw new ArgumentNullException(nameof(applicationName));
            InitializeComponent();
            _appName = applicationName;
            _userMailAddress = mailAddress;
            _logger = logger;
        }

        private void BtnActivate_Click(object sender, RoutedEventArgs e)
        {
            // Don't use async void to avoid deadlocks and provide a useful way to handle exceptions.
            // Also recommended by Microsoft to avoid proper exception handling.
            // See https://stackoverflow.com/a/13332764 
            CheckRegistration(_appName, TextBoxSerialNumber.Text.ToLowerInvariant(), _userMailAddress).ContinueWith(task =>
            {
                // With OnlyOnFaulted this runs only when CheckRegistration let an exception
                // escape: the ArgumentNullException for appName, or any type other than the three
                // it catches.
                if (task.IsFaulted && task.Exception != null)
                {
                    // The AggregateException is unpacked and only the first inner exception is
                    // rethrown, so any further inner exceptions are dropped.
                    var innerException = AggregateExceptionHelper.GetInnerExceptions(task.Exception);
                    throw innerException.First();
                }
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        private async Task CheckRegistration(string appName, string serial, string email)
        {
            if (string.IsNullOrEmpty(appName)) throw new ArgumentNullException(nameof(appName));
            // An empty serial never reaches the online check, and the user is asked to enter a
            // code instead.
            if (string.IsNullOrEmpty(serial))
            {
                TextBlockStatus.Text = Application.Current.TryFindResource("MinoDor.LanvenexRegistration.EnterCode") as string;
                return;
            }
            try
            {
                // The await runs from the click handler, so it resumes on the UI thread and the
                // status text and DialogResult can be set directly afterwards.
                if (await LanvenexRegistration.SerialOnlineCheck(appName, serial, email))
                {
                    // WPF allows DialogResult only while the window is shown with ShowDialog and
                    // throws InvalidOperationException otherwise.
                    DialogResult = true;
                    Close();
                    return;
                }
                // A false result shows the invalid-code text and logs an error, but the dialog
                // stays open for another try.
                TextBlockStatus.Text = Application.Current.TryFindResource("MinoDor.LanvenexRegistration.InvalidCode") as string;
                _logger?.Error("Invalid LanvenexRegistration Code");
            }
            catch (ArgumentNullException ex)
            {
                // Throw if app is null
                if (ex.ParamName == nameof(appName)) throw;

                // Any ArgumentNullException for another parameter is shown as the enter-code
                // prompt instead of propagating.
                TextBlockStatus.Text = Application.Current.TryFindResource("MinoDor.LanvenexRegistration.EnterCode") as string;
            }
            catch (WebException ex)
            {
                _logger?.Error(ex);

                // Network failures and unparsable responses (JsonException below) are both logged
                // and show the same connection-error text.
                TextBlockStatus.Text = Application.Current.TryFindResource("MinoDor.LanvenexRegistration.ConnectionError") as string;
            }
            catch (JsonException ex)
            {
                _logger?.Error(ex);

                TextBlockStatus.Text = Application.Current.TryFindResource("MinoDor.LanvenexRegistration.ConnectionError") as string;
            }
        }

        private void BtnAbort_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void MainGrid_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Runs once the grid has loaded, so its size is known when the window is fitted to it.
            WindowHelper.ResizeToContent(this, MainGrid, false);
        }
    }
}
