/*
 * Drives the main screen's account list and breach statistics. The constructor takes the account
 * list from App.Settings and starts two background tasks: a one-off read of the stored global
 * breach figures and a loop that, about once a second until cancelled, re-reads those figures,
 * counts accounts with breaches and raises change notifications. Commands add, remove and rescan
 * accounts, open popups and request the details view through InterViewModelCommunication. The
 * account list is shared with that loop and with ScanHelper.Rescan, so edits and counts lock the
 * list instance; Dispose cancels the loop and waits for it to end.
 */
using AlbeLix.Commands;
using AlbeLix.ViewModels;
using AccountAlarm.Common.Model;
using AccountAlarm.EmailScanner;
using AccountAlarm.Helper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MinoDor;

namespace AccountAlarm.ViewModel.ViewModels
{
    public class MainScreenViewModel : BaseViewModel, IDisposable
    {
        /// <summary>
        /// Cancelled by Dispose; RefreshData checks it at the top of each pass.
        /// </summary>
        private readonly CancellationTokenSource _refreshToken;
        /// <summary>
        /// The refresh loop task; Dispose waits on it, which can take up to one pass plus its
        /// one-second sleep.
        /// </summary>
        private readonly Task _refreshtask;

        /// <summary>
        /// Instance whose NewMail and Details payloads are read by handlers of the static events it
        /// raises.
        /// </summary>
        private readonly InterViewModelCommunication _emailEvent;
        /// <summary>
        /// Last rescan started by ManualCheckCommand, kept so a second scan does not start while
        /// one is running.
        /// </summary>
        private Task _manualCheckCommandTask;

        /// <summary>
        /// Normally the same list instance as App.Settings.UserMails: the constructor and each
        /// refresh pass copy that reference, and AddMailCommandLogic writes it back. It is also the
        /// lock object shared with ScanHelper.Rescan.
        /// </summary>
        private List<MailCheckModel> _accountsToCheck;

        public ObservableCollection<MailCheckModel> AccountsToCheck
        {
            // Returns a new snapshot collection on every read, so the view only sees changes after
            // an AccountsToCheck change notification.
            get { return new ObservableCollection<MailCheckModel>(_accountsToCheck); }
        }

        /// <summary>
        /// amount of affected Webpages of your accounts
        /// </summary>
        public string AffectedPages { get; private set; }

        /// <summary>
        /// amount of affected accounts
        /// </summary>
        public string AffectedAccounts { get; private set; }

        /// <summary>
        /// amount of affected acccounts overall
        /// </summary>
        public string AffectedAccountsGlobal { get; private set; }

        public string LastBreachTitle { get; set; }

        /// <summary>
        /// gets the current date
        /// </summary>
        public string Today => DateTime.Now.ToString("dd.MM.yyyy");

        /// <summary>
        /// gets the last Breaches Date
        /// </summary>
        public string LastBreachDate { get; private set; }

        /// <summary>
        /// gets or sets isopen
        /// </summary>
        public bool IsOpen
        {
            get { return _isOpen; }
            // Raises the change even when the value is unchanged; IsOpen controls the error
            // message box.
            set
            {
                _isOpen = value;
                InvokePropertyChanged("IsOpen");
            }
        }

        /// <summary>
        /// ShowFirstEmailPopup is the alternative chosen when AddNewMail receives true.
        /// </summary>
        public bool ShowAddEmailPopup
        {
            get { return _showAddEmailPopup; }
            set
            {
                _showAddEmailPopup = value;
                InvokePropertyChanged("ShowAddEmailPopup");
            }
        }

        public bool ShowFirstEmailPopup
        {
            get { return _showFirstEmailPopup; }
            set
            {
                _showFirstEmailPopup = value;
                InvokePropertyChanged("ShowFirstEmailPopup");
            }
        }

        public string CheckNumberUserInput { get; set; }
        public bool CheckNumberUserInputValid { get; set; }

        public bool IsEmailValidation { get; private set; }

        /// <summary>
        /// gets or sets uitext
        /// </summary>
        public string UiText { get; set; }

        public string UiTextHeadline { get; set; }

        public SolidColorBrush UiButtonColorBrush { get; set; }

        private bool _isOpen;
        private bool _showAddEmailPopup;
        private bool _showFirstEmailPopup;

        /// <summary>
        /// gets version
        /// </summary>
        public string Version
        {
            // Formats as a leading space, the year, then the version in parentheses.
            get { return " " + AbstractApplication.AppInformation.Year + " (" + AbstractApplication.AppInformation.Version + ")"; }
        }

        /// <summary>
        /// gets addnewmail
        /// </summary>
        public ICommand AddNewMail
        {
            get
            {
                return new RelayCommand(o =>
                {
                    // Only a boxed true opens the first-mail popup; false, null or any other
                    // parameter opens the normal add popup.
                    if (o is bool && (bool)o)
                    {
                        ShowFirstEmailPopup = true;
                    }
                    else
                    {
                        ShowAddEmailPopup = true;
                    }
                });
            }
        }

        /// <summary>
        /// Gets the close add new mail pop up no further action.
        /// </summary>
        /// <value>
        /// The close add new mail pop up no further action.
        /// </value>
        public ICommand CloseAddNewMailPopUpNoFurtherAction
        {
            get { return new RelayCommand(x =>
            {
                ShowFirstEmailPopup = false;
                ShowAddEmailPopup = false;
            }); }
        }

        /// <summary>
        /// Gets the add mail button pressed.
        /// </summary>
        /// <value>
        /// The add mail button pressed.
        /// </value>
        public ICommand CheckMailAndCloseAddNewMail
        {
            get { return new RelayCommand(o =>
            {
                // A parameter that is not a TextBox passes null, which AddMailCommandLogic rejects
                // with the error box.
                var tb = o as TextBox;
                AddMailCommandLogic(tb?.Text);
                // The box is cleared and both popups are closed whether or not the address was
                // accepted.
                if (tb != null) tb.Text = "";

                ShowFirstEmailPopup = false;
                ShowAddEmailPopup = false;
            }); }
        }



        /// <summary>
        /// Gets the close pop up command.
        /// </summary>
        /// <value>
        /// The close pop up command.
        /// </value>
        public ICommand ClosePopUpCommand
        {
            get { return new RelayCommand(x => { IsOpen = false; }); }
        }



        /// <summary>
        /// Gets the show details command.
        /// </summary>
        /// <value>
        /// The show details command.
        /// </value>
        public ICommand ShowDetailsCommand
        {
            get
            {
                return new RelayCommand(x =>
                {
                    // The parameter is cast directly, so it must be a MailCheckModel; accounts
                    // without breaches do not open the details view.
                    if (((MailCheckModel)x).Breaches.Count > 0)
                    {
                        // Details is set before the event fires so handlers can read it from the
                        // sender.
                        _emailEvent.Details = (MailCheckModel)x;
                       _emailEvent.DetailsClicked();
                    }
                });
            }
        }

        /// <summary>
        /// Gets the remove entry command.
        /// </summary>
        /// <value>
        /// The remove entry command.
        /// </value>
        public ICommand RemoveEntryCommand
        {
            get
            {
                return new RelayCommand(x =>
                {
                    MailCheckModel entry = x as MailCheckModel;
                    if (entry != null)
                    {
                        // Stops any running scan for this address before the entry leaves the
                        // list.
                        if(!string.IsNullOrWhiteSpace(entry.EMail)) Scanner.Instance.CancelTaskByMail(entry.EMail);
                        // Locked as the refresh loop counts the same list on its own thread.
                        lock (_accountsToCheck)
                        {
                            // Removed through both references, which usually point to the same
                            // list, so the view and the saved settings both lose the entry.
                            App.Settings.UserMails.Remove(entry);
                            _accountsToCheck.Remove(entry);
                        }
                        App.Settings.Save();
                        InvokePropertyChanged("AccountsToCheck");
                        InvokePropertyChanged("AffectedAccounts");
                    }
                });
            }
        }

        public ICommand ManualCheckCommand
        {
            get
            {
                return new RelayCommand(x =>
                {
                    // A new rescan starts only when none has run yet or the previous one has
                    // completed; clicks during a scan just refresh the bindings.
                    if (_manualCheckCommandTask == null ||
                        (_manualCheckCommandTask != null && _manualCheckCommandTask.IsCompleted))
                    {
                        _manualCheckCommandTask = Task.Factory.StartNew(ScanHelper.Rescan);
                    }

                    // Raised at once, before the scan finishes; the refresh loop reports the
                    // results on a later pass.
                    InvokePropertyChanged("AccountsToCheck");
                    InvokePropertyChanged("AffectedAccounts");
                });
            }
        }

        /// <summary>
        /// Adds the mail.
        /// </summary>
        /// <param name="newMail">The new mail.</param>
        /// <returns>
        /// true if the mail is correct, otherwise false.
        /// </returns>
        public bool AddMailCommandLogic(string newMail = "")
        {
            // Empty input and anything IsValidEmail rejects both show the wrong-address message.
            if (string.IsNullOrWhiteSpace(newMail) || !IsValidEmail(newMail))
            {
                string uiTextHeadline = Application.Current.FindResource("AccountAlarm.EMailWrongHeadline").ToString();
                string uiText = Application.Current.FindResource("AccountAlarm.EMailWrong").ToString();
                this.UiTextHeadline = uiTextHeadline;
                this.UiText = uiText;
                this.UiButtonColorBrush = (SolidColorBrush)Application.Current.FindResource("AccountAlarmSlateBlueBrush");
                IsEmailValidation = false;
                ShowErrorBox();

                return false;
            }

            if (_accountsToCheck.Find(entry => string.Equals(entry.EMail, newMail, StringComparison.CurrentCultureIgnoreCase)) != null)
            {
                string uiTextHeadline = Application.Current.FindResource("AccountAlarm.EmailAlreadyUsedHeadline").ToString();
                string uiText = Application.Current.FindResource("AccountAlarm.EmailAlreadyUsed").ToString();
                this.UiTextHeadline = uiTextHeadline;
                this.UiText = uiText;
                this.UiButtonColorBrush = (SolidColorBrush)Application.Current.FindResource("AccountAlarmSlateBlueBrush");
                IsEmailValidation = false;
                ShowErrorBox();

                return false;
            }

            MailCheckModel newModel = new MailCheckModel(newMail);
            // Locked because the refresh loop enumerates this list; adding during its foreach
            // would make the enumerator throw.
            lock (_accountsToCheck)
            {
                _accountsToCheck.Add(newModel);
            }
            // Assigning the same reference back keeps settings pointing at the updated list before
            // it is saved.
            App.Settings.UserMails = _accountsToCheck;
            App.Settings.Save();



            // NewMail must be set before NewEmailAdded, since handlers read it from the sender.
            _emailEvent.NewMail = newMail;
            _emailEvent.NewEmailAdded();
            InvokePropertyChanged("AccountsToCheck");
            return true;
        }


        private void ShowErrorBox()
        {
            // The text properties have plain setters without notification, so they are announced
            // here after IsOpen opens the box.
            IsOpen = true;
            InvokePropertyChanged("UiTextHeadline");
            InvokePropertyChanged("UiText");
            InvokePropertyChanged("UiButtonColorBrush");
        }


        public MainScreenViewModel()
        {
            // Created before the refresh task starts, since RefreshData reads it from its first
            // pass.
            _refreshToken = new CancellationTokenSource();

            // Each figure shows the loading text until the background read replaces it.
            string defaultText = Application.Current.FindResource("AccountAlarm.Loading")?.ToString();
            AffectedPages = defaultText;
            LastBreachDate = defaultText;
            LastBreachTitle = defaultText;
            AffectedAccountsGlobal = defaultText;
            _emailEvent = new InterViewModelCommunication();
            _accountsToCheck = App.Settings.UserMails;
            InvokePropertyChanged("AccountsToCheck");
            // The one-off read fills the figures straight away; the loop then repeats the same
            // read each pass.
            Task.Factory.StartNew(DownloadGeneralModelTask);
            // Passing the token means the task does not run at all if cancellation happens before
            // it starts.
            _refreshtask = Task.Factory.StartNew(RefreshData, _refreshToken.Token);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only a disposing call cancels and waits; a false argument just logs.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            AbstractApplication.Log.Info("Dispose! - disposing: " + disposing);
            if (disposing)
            {
                // Cancel, then wait, then dispose: the loop must have stopped reading the token
                // before its source is disposed.
                _refreshToken.Cancel();
                _refreshtask.Wait();
                _refreshToken.Dispose();
                _refreshtask.Dispose();
                AbstractApplication.Log.Info("Dispose! - done");
            }
        }

        private void DownloadGeneralModelTask()
        {
            // Reads the global breach figures held in App.Settings.
            IEnumerable<HaveIBeenPwnedModel> lastbreaches = App.Settings.LastGlobalBreaches;
            // The date is set even when no breach list is stored; the other figures then keep
            // their previous text.
            LastBreachDate = App.Settings.LastBreachDate.ToString("dd.MM.yy");
            LastBreachTitle = App.Settings.LastBreachTitle;
            if (lastbreaches != null)
            {
                AffectedPages = lastbreaches.ToList().Count.ToString();
                InvokePropertyChanged("LastBreachDate");
                InvokePropertyChanged("AffectedAccounts");
                InvokePropertyChanged("AffectedAccountsGlobal");
                InvokePropertyChanged("AccountsToCheck");
                InvokePropertyChanged("AffectedPages");
                InvokePropertyChanged("LastBreachTitle");
                // AffectedAccountsGlobal is assigned after the notifications above; the refresh
                // loop's finally block announces the new value.
                var amount = lastbreaches.Sum(acc => acc.PwnCount);
                // With a comma group separator, 1234567 becomes 1,234,567 and then 1.234.567;
                // other separators pass through unchanged.
                AffectedAccountsGlobal = amount.ToString("#,##0").Replace(',', '.') ?? "";
            }
        }

        private void RefreshData()
        {
            while (!_refreshToken.IsCancellationRequested)
            {
                // Re-reads the reference each pass so a list replaced in settings is picked up.
                _accountsToCheck = App.Settings.UserMails;

                try
                {
                    DownloadGeneralModelTask();
                    // Recounted from zero each pass: with three accounts of which two have
                    // breaches, the result is 2.
                    AffectedAccounts = "0";
                    // The list is locked while it is counted, as the user adds and removes entries
                    // on the UI thread.
                    lock (_accountsToCheck)
                    {
                        foreach (MailCheckModel entry in _accountsToCheck)
                        {
                            // A null Breaches list counts as unaffected.
                            if (entry.Breaches != null && entry.Breaches.Count > 0)
                            {
                                AffectedAccounts = (int.Parse(AffectedAccounts) + 1).ToString();
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // After an exception the finally block still notifies and sleeps, so a failing
                    // pass is retried about a second later.
                    continue;
                }
                finally
                {
                    InvokePropertyChanged("LastBreachDate");
                    InvokePropertyChanged("AffectedAccounts");
                    InvokePropertyChanged("AffectedAccountsGlobal");
                    InvokePropertyChanged("AccountsToCheck");
                    InvokePropertyChanged("AffectedPages");

                    // Cancellation is only seen after this sleep, at the next loop check.
                    Thread.Sleep(1000);
                }

                
            }

            AbstractApplication.Log.Info("refreshing has been cancelled");
        }


        private static bool IsValidEmail(string email)
        {
            try
            {
                var addr = new System.Net.Mail.MailAddress(email);
                return addr.Address == email;
            }
            catch
            {
                return false;
            }
        }
    }
}
