/*
 * Drives the app's in-window popups: account creation with optional email code verification, the
 * password breach check, the password generator and a generic message box. Each popup flag also
 * toggles the background blur through the shared HackCheckBaseViewModel, whose MainViewModel holds
 * the monitored accounts that account creation checks against and adds to. The password check
 * hashes the input, queries the HaveIBeenPwned range API on a background task and publishes the
 * count back on the UI context. While the password popups are open, a PreviewKeyDown handler is
 * attached to the main window; the close and back commands detach it and clear the password box.
 */
using AlbeLix.Commands;
using AlbeLix.Extensions;
using AlbeLix.Extensions.System.Threading.Tasks;
using AlbeLix.ViewModels;
using HackCheck.Helper;
using HackCheck.Model;
using HackCheck.Model.HaveIBeenPwned;
using HackCheck.View.Windows;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using AbLog.Commons.Interfaces;
using static MinoDor.AbstractApplication;

namespace HackCheck.ViewModel.ViewModels
{
    public class InternalPopupViewModel : BaseViewModel
    {
        #region Fields
        /// <summary>
        /// Starts true so the password is masked when a popup first opens; the check, close and
        /// result paths set it back to true.
        /// </summary>
        private bool _hidePassword = true;
        private readonly IAbLog _log;
        private string _password = "" ;
        private string _emailInput = string.Empty;
        private string _telephoneInput = string.Empty;
        private readonly HackCheckBaseViewModel _hackCheckBaseViewModel;
        /// <summary>
        /// Null means the type is not yet chosen; CreateAccount then infers it from the inputs, and
        /// ResetCreateDialog returns it to null.
        /// </summary>
        private AccountType? _currentAccountType = null;
        private bool _checkNumberUserInputValid;
        private bool _showCreateAccountPopup;
        private bool _showEmailValidationPopup;
        private bool _showMessagePopup;
        private bool _showPasswordCheckPopup;
        private bool _showPasswordCheckProgressBar;
        private bool _showPasswordCheckResult;
        /// <summary>
        /// Breach count from the last check: 0 when the hash suffix was not listed, the listed
        /// count when it was, and -1 when the lookup failed.
        /// </summary>
        private int _passwordCheckResult;
        private string _checkNumberUserInput;
        private string _messagePopupText;
        private string _messagePopupTitle;
        /// <summary>
        /// Holds the email awaiting code verification, because ResetCreateDialog clears EmailInput
        /// before the user types the code.
        /// </summary>
        private string _requestedEmail;
        private bool _isPasswordCheckingStarted;

        #endregion

        #region Properties

        #region Popup properties

        public AccountType? CurrentAccountType
        {
            get => _currentAccountType;
            set => SetProperty(ref _currentAccountType, value);
        }

        public string EmailInput
        {
            get => _emailInput;
            set => SetProperty(ref _emailInput, value);
        }

        public string TelephoneInput
        {
            get => _telephoneInput;
            set => SetProperty(ref _telephoneInput, value);
        }

        public string CheckNumberUserInput
        {
            get => _checkNumberUserInput;
            set => SetProperty(ref _checkNumberUserInput, value);
        }

        public bool CheckNumberUserInputValid
        {
            get => _checkNumberUserInputValid;
            set => SetProperty(ref _checkNumberUserInputValid, value);
        }

        public bool HidePassword
        {
            get => _hidePassword;
            set => SetProperty(ref _hidePassword, value);
        }

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        /// <summary>
        /// The blur is toggled before the flag is stored, and on every set even when the value does
        /// not change; the other popup flags below follow the same pattern.
        /// </summary>
        public bool ShowMessagePopup
        {
            get => _showMessagePopup;
            set
            {
                ToggleBackgroundBlur(value);
                SetProperty(ref _showMessagePopup, value);
            }
        }

        public bool ShowCreateAccountPopup
        {
            get => _showCreateAccountPopup;
            set
            {
                ToggleBackgroundBlur(value);
                SetProperty(ref _showCreateAccountPopup, value);
            }
        }

        public bool ShowEmailValidationPopup
        {
            get => _showEmailValidationPopup;
            set
            {
                ToggleBackgroundBlur(value);
                SetProperty(ref _showEmailValidationPopup, value);
            }
        }

        public bool ShowPasswordCheckPopup
        {
            get => _showPasswordCheckPopup;
            set
            {
                ToggleBackgroundBlur(value);
                SetProperty(ref _showPasswordCheckPopup, value);
            }
        }

        public bool ShowPasswordCheckProgressBar
        {
            get => _showPasswordCheckProgressBar;
            set => SetProperty(ref _showPasswordCheckProgressBar, value);
        }

        public bool ShowPasswordCheckResult
        {
            get => _showPasswordCheckResult;
            set => SetProperty(ref _showPasswordCheckResult, value);
        }

        public int PasswordCheckResult
        {
            get => _passwordCheckResult;
            set => SetProperty(ref _passwordCheckResult, value);
        }

        public string MessagePopupText
        {
            get => _messagePopupText;
            set => SetProperty(ref _messagePopupText, value);
        }

        public string MessagePopupTitle
        {
            get => _messagePopupTitle;
            set => SetProperty(ref _messagePopupTitle, value);
        }

        public bool IsPasswordCheckingStarted
        {
            get => _isPasswordCheckingStarted;
            set => SetProperty(ref _isPasswordCheckingStarted, value);
        }

        public ICommand CancelCodeValidationCommand { get; }

        public ICommand ChangePasswordVisibilityCommand { get; }

        public ICommand CheckPasswordCommand { get; }

        public ICommand CloseDialogCommand { get; }

        public ICommand ClosePopupCommand { get; }

        public ICommand CreateAccountCommand { get; }
        public ICommand SkipCodeMailingCommand { get; }

        public ICommand ValidateCodeCommand { get; }

        public ICommand NavigateBackCommand { get; }

        #endregion

        #region Language Properties

        public string Intro1 => string.Format(Language.GetTranslation("HackCheck.Intro1"),
            AppInformation.AppName);
        public string WelcomeTitle => string.Format(Language.GetTranslation("HackCheck.WelcomeToHackCheck"),
            AppInformation.AppName);

        /// <summary>
        /// Computed from the live account list, so callers raise its change notification before
        /// showing the create-account popups; bindings then re-read it.
        /// </summary>
        public bool IsFirstAccount => !_hackCheckBaseViewModel.MainViewModel.AccountsToCheck.Any();

        public PasswordGeneratorViewModel PasswordGeneratorViewModel { get; }

        #endregion

        public bool IsLanvenex => App.IsLanvenex;
        #endregion

        #region Constructors

        /// <summary>
        /// Every command is created once here. CheckPassword, CreateAccount and ValidateCode have
        /// can-execute predicates that keep them disabled on blank or invalid input.
        /// </summary>
        public InternalPopupViewModel(IAbLog log, HackCheckBaseViewModel hackCheckBaseViewModel)
        {
            _log = log;
            _hackCheckBaseViewModel = hackCheckBaseViewModel;

            CancelCodeValidationCommand = new RelayCommand(CancelCodeValidation);
            ChangePasswordVisibilityCommand = new RelayCommand(ChangePasswordVisibility);
            CheckPasswordCommand = new RelayCommand(CheckPassword, CanCheckPassword);
            CloseDialogCommand = new RelayCommand(CloseDialog);
            ClosePopupCommand = new RelayCommand(ClosePopup);
            CreateAccountCommand = new RelayCommand(CreateAccount, IsEmailOrTelephoneNumber);
            SkipCodeMailingCommand = new RelayCommand(SkipCodeMailing);
            ValidateCodeCommand = new RelayCommand(ValidateCode, CanValidateCode);
            NavigateBackCommand = new RelayCommand(NavigateToPasswordChecking);
            PasswordGeneratorViewModel = new PasswordGeneratorViewModel(this);
            // Subscribed for the object's lifetime, so Intro1 and WelcomeTitle, which insert the
            // app name into translated text, are re-read after a language switch.
            Language.LanguageChanged += LanguageChanged;
        }

        #endregion

        public void ToggleBackgroundBlur(bool value)
        {
            _hackCheckBaseViewModel.ToggleBackgroundBlur(value);
        }

        public void ShowCreateAccount()
        {
            InvokePropertyChanged(nameof(IsFirstAccount));
            ShowCreateAccountPopup = true;
        }

        public void ShowCreateFirstAccount()
        {
            InvokePropertyChanged(nameof(IsFirstAccount));
            _hackCheckBaseViewModel.ShowCreateFirstAccount();
        }

        public void ShowMessage(string title, string text)
        {
            MessagePopupTitle = title;
            MessagePopupText = text;
            ShowMessagePopup = true;
        }

        /// <summary>
        /// Attaches the key handler so that a key pressed while this popup shows moves focus to the
        /// password box.
        /// </summary>
        public void ShowPasswordCheck()
        {
            ShowPasswordCheckPopup = true;
            RegisterMainWindowPreviewKeyDown();
        }

        public void ShowPasswordGenerator()
        {
            PasswordGeneratorViewModel.ShowPasswordGeneratorPopup = true;
            RegisterMainWindowPreviewKeyDown();
        }

        /// <summary>
        /// A null window is accepted; the popup flag is still cleared, but no handler is detached.
        /// </summary>
        public void ClosePasswordGenerator(MainWindow mainWindow)
        {
            PasswordGeneratorViewModel.ShowPasswordGeneratorPopup = false;
            if (mainWindow != null)
            {
                mainWindow.PreviewKeyDown -= Mw_PreviewKeyDown;
            }
        }

        private void LanguageChanged(AbLanguage.Model.LanguageMeta newLanguage)
        {
            InvokePropertyChanged(nameof(Intro1));
            InvokePropertyChanged(nameof(WelcomeTitle));
        }

        /// <summary>
        /// Resolves the account type, applies the per-type and total limits in Lanvenex mode, and
        /// rejects duplicates. It then either starts email code verification or adds the account
        /// directly. Every path through it resets the create inputs.
        /// </summary>
        private void CreateAccount(object obj)
        {
            ShowCreateAccountPopup = false;

            // && binds tighter than ||, so an explicit Email type wins outright, and only an unset
            // type falls back to checking EmailInput. The telephone branch accepts any non-blank
            // TelephoneInput even when the type is unset: type null, an invalid email and
            // TelephoneInput "0171" give Telephone.
            if (CurrentAccountType == AccountType.Email || CurrentAccountType == null && GeneralHelper.IsValidEmail(EmailInput))
            {
                CurrentAccountType = AccountType.Email;
            }
            else if (CurrentAccountType == AccountType.Telephone || !string.IsNullOrWhiteSpace(TelephoneInput))
            {
                CurrentAccountType = AccountType.Telephone;
            }
            else
            {
                string title = Language.GetTranslation("HackCheck.WrongInputHeadline");
                string message = Language.GetTranslation("HackCheck.WrongInput");
                ShowMessage(title, message);

                ResetCreateDialog();
                return;
            }

            // Limits apply only in Lanvenex mode. The per-type caps are checked before the overall
            // cap, so with two telephone accounts and MaxTelephoneAccounts 2 the telephone message
            // is shown even if the total is below its cap.
            if (IsLanvenex)
            {
                if (CurrentAccountType == AccountType.Telephone)
                {
                    if (_hackCheckBaseViewModel.MainViewModel.AccountsToCheck.Where(x => x.AccountType ==
                            AccountType.Telephone)
                        .Count() >= App.MaxTelephoneAccounts)
                    {
                        string title = Language.GetTranslation("HackCheck.MaxAccountsHeadline");
                        string message = string.Format(
                            Language.GetTranslation("HackCheck.MaxTelephoneAccounts"),
                            App.MaxTelephoneAccounts);
                        ShowMessage(title, message);

                        ResetCreateDialog();
                        return;
                    }
                }

                if (CurrentAccountType == AccountType.Email)
                {
                    if (_hackCheckBaseViewModel.MainViewModel.AccountsToCheck.Where(x => x.AccountType ==
                            AccountType.Email)
                        .Count() >= App.MaxEmailAccounts)
                    {
                        string title = Language.GetTranslation("HackCheck.MaxAccountsHeadline");
                        string message = string.Format(Language.GetTranslation("HackCheck.MaxEmailAccounts"),
                            App.MaxEmailAccounts);
                        ShowMessage(title, message);

                        ResetCreateDialog();
                        return;
                    }
                }

                if (_hackCheckBaseViewModel.MainViewModel.AccountsToCheck.Count() >= App.MaxTotalAccounts)
                {
                    string title = Language.GetTranslation("HackCheck.MaxAccountsHeadline");
                    string message = string.Format(
                        Language.GetTranslation("HackCheck.MaxAccounts"),
                        App.MaxTotalAccounts,
                        "");
                    ShowMessage(title, message);

                    ResetCreateDialog();
                    return;
                }
            }

            // .Value is safe here because every path reaching this point has set
            // CurrentAccountType. Emails match ignoring case. Telephone numbers are compared by
            // digits only against the stored Email field, so "+49 171-23" equals an existing
            // "4917123".
            if (_hackCheckBaseViewModel.MainViewModel.AccountsToCheck.Any(x =>
                    CurrentAccountType.Value == AccountType.Email &&
                    x.Email.Equals(EmailInput, StringComparison.CurrentCultureIgnoreCase)
                    || CurrentAccountType.Value == AccountType.Telephone &&
                    GeneralHelper.RemoveNonNumeric(x.Email).Equals(GeneralHelper.RemoveNonNumeric(TelephoneInput))))
            {
                string title = Language.GetTranslation("HackCheck.AlreadyMonitoredHeadline");
                string message = Language.GetTranslation("HackCheck.AlreadyMonitored");
                ShowMessage(title, message);

                ResetCreateDialog();
                return;
            }

            // Lanvenex emails are added only after ValidateCode accepts the code. The inputs are
            // reset and the overview shown right away, but ResetCreateDialog leaves the validation
            // popup and _requestedEmail untouched.
            if (IsLanvenex && CurrentAccountType == AccountType.Email)
            {
                SendVerificationCode(EmailInput);
            }
            else
            {
                if (CurrentAccountType == AccountType.Email)
                {
                    _hackCheckBaseViewModel.MainViewModel.AddAccount(EmailInput);
                }
                else if (CurrentAccountType == AccountType.Telephone)
                {
                    _hackCheckBaseViewModel.MainViewModel.AddAccount(TelephoneInput);
                }
            }
            ResetCreateDialog();
            _hackCheckBaseViewModel.ShowOverview();
        }

        /// <summary>
        /// Lets the user go on without requesting a code. An email type still opens the code popup
        /// but skips the request, a telephone type adds the account directly, and an unset type
        /// shows the wrong-input message. The create popup is closed in every case.
        /// </summary>
        private void SkipCodeMailing(object obj)
        {
            if (CurrentAccountType != null)
            {
                if (CurrentAccountType == AccountType.Email)
                {
                    SendVerificationCode(EmailInput, true);
                }
                else
                {
                    _hackCheckBaseViewModel.MainViewModel.AddAccount(TelephoneInput);
                }
            }
            else
            {
                string title = Language.GetTranslation("HackCheck.WrongInputHeadline");
                string message = Language.GetTranslation("HackCheck.WrongInput");
                ShowMessage(title, message);
            }

            ShowCreateAccountPopup = false;
        }

        private bool CanCheckPassword(object obj)
        {
            return !string.IsNullOrWhiteSpace(Password);
        }

        private void CheckPassword(object obj)
        {
            if (!string.IsNullOrWhiteSpace(Password))
            {
                CheckPasswordCommandLogic(Password);
            }
        }

        /// <summary>
        /// Uses the HaveIBeenPwned range lookup: only the first five hash characters are sent. Each
        /// returned line holds a remaining hash suffix, a colon and a count, and the lines are
        /// scanned locally for the rest of the hash.
        /// </summary>
        private void CheckPasswordCommandLogic(string password)
        {
            string fullHash = GeneralHelper.GetPasswordHash(password);

            // Shows the progress bar and hides any earlier result; the continuation reverses both
            // once the task finishes.
            ShowPasswordCheckProgressBar = true;
            IsPasswordCheckingStarted = true;
            ShowPasswordCheckResult = false;
            Task.Factory
                .StartNew(() =>
                {
                    int ret = 0;
                    try
                    {
                        var containedHashes = HaveIBeenPwnedApi.GetPasswordsForHash(fullHash.Substring(0, 5));
                        foreach (string hashLine in containedHashes)
                        {
                            // The match is case-insensitive, so a returned line "<suffix>:42"
                            // whose suffix equals the rest of the hash in either case yields 42.
                            if (hashLine.StartsWith(fullHash.Substring(5), StringComparison.OrdinalIgnoreCase))
                            {
                                // Takes the text after the first colon; the loop stops at the
                                // first match.
                                ret = int.Parse(hashLine.Split(':')[1]);
                                break;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Any failure, including a network or parse error, reports -1 instead of a
                        // count.
                        _log?.Error("Error while checking password", e);
                        ret = -1;
                    }
                    // Delays the result by one second, so the progress bar stays visible at least
                    // that long even on a fast reply.
                    Thread.Sleep(1000);
                    return ret;
                })
                .LogExceptions(_log)
                .ContinueWith(result =>
                {
                    // Runs on the synchronization context captured when the check started, so the
                    // bound properties are updated there. The password is masked again when the
                    // result appears.
                    PasswordCheckResult = result.Result;
                    ShowPasswordCheckResult = true;
                    ShowPasswordCheckProgressBar = false;
                    HidePassword = true;
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Closes the create-account and password popups together and resets their state. The
        /// password box is cleared and the key handler detached only when the command parameter is
        /// the MainWindow.
        /// </summary>
        private void CloseDialog(object obj)
        {
            ShowCreateAccountPopup = false;
            ShowPasswordCheckPopup = false;
            ShowPasswordCheckResult = false;
            IsPasswordCheckingStarted = false;
            HidePassword = true;

            ResetCreateDialog();

            if (obj is MainWindow mw)
            {
                ClearPasswordBoxes(mw);

                mw.PreviewKeyDown -= Mw_PreviewKeyDown;
            }
        }

        /// <summary>
        /// Returns from the result view to the input state of the password popup without closing
        /// it, detaching the key handler when given the MainWindow.
        /// </summary>
        private void NavigateToPasswordChecking(object obj)
        {
            ShowPasswordCheckResult = false;
            IsPasswordCheckingStarted = false;

            if (obj is MainWindow mw)
            {
                ClearPasswordBoxes(mw);

                mw.PreviewKeyDown -= Mw_PreviewKeyDown;
            }
        }

        private bool CanValidateCode(object obj)
        {
            return !string.IsNullOrWhiteSpace(CheckNumberUserInput);
        }

        /// <summary>
        /// The expected code is GeneralHelper.GetHashCode of the stored email, the same value
        /// SendVerificationCode passes to the request, so the check is done locally. A mismatch
        /// only flags the input as invalid and keeps the popup open.
        /// </summary>
        private void ValidateCode(object obj)
        {
            if (GeneralHelper.GetHashCode(_requestedEmail).Equals(CheckNumberUserInput))
            {
                _hackCheckBaseViewModel.MainViewModel.AddAccount(_requestedEmail);
                ResetEmailValidationPopup();
                _hackCheckBaseViewModel.ShowOverview();
            }
            else
            {
                CheckNumberUserInputValid = false;
            }
        }

        /// <summary>
        /// Discards the pending email; the overview is shown only when at least one account already
        /// exists.
        /// </summary>
        private void CancelCodeValidation(object obj)
        {
            ResetEmailValidationPopup();
            if (_hackCheckBaseViewModel.MainViewModel.AccountsToCheck.Any())
            {
                _hackCheckBaseViewModel.ShowOverview();
            }
        }

        /// <summary>
        /// Valid is reset to true so the next popup opens without an error state.
        /// </summary>
        private void ResetEmailValidationPopup()
        {
            _requestedEmail = null;
            CheckNumberUserInput = string.Empty;
            CheckNumberUserInputValid = true;
            ShowEmailValidationPopup = false;
        }

        private void ClosePopup(object obj)
        {
            ShowMessagePopup = false;
        }

        private void ChangePasswordVisibility(object obj)
        {
            HidePassword = !HidePassword;
        }

        /// <summary>
        /// With skipCodeRequest true no code is requested, yet the popup still expects the same
        /// locally derived code.
        /// </summary>
        private void SendVerificationCode(string email, bool skipCodeRequest = false)
        {
            if (!skipCodeRequest)
            {
                LanvenexInvitationApi.RequestAccessCode(email, GeneralHelper.GetHashCode(email), _log);
            }

            _requestedEmail = email;
            CheckNumberUserInputValid = true;
            try
            {
                ShowEmailValidationPopup = true;
                ToggleBackgroundBlur(true);
            }
            catch (Exception e)
            {
                _log?.Error("Error while processing mailing code logic", e);
            }
        }

        /// <summary>
        /// Can-execute for CreateAccount. A chosen type validates only its own input, while an
        /// unset type accepts either a valid email or a valid telephone number.
        /// </summary>
        private bool IsEmailOrTelephoneNumber(object obj)
        {
            if (CurrentAccountType == AccountType.Email)
            {
                return GeneralHelper.IsValidEmail(EmailInput);
            }
            if (CurrentAccountType == AccountType.Telephone)
            {
                return GeneralHelper.IsValidTelephoneNumber(TelephoneInput);
            }

            return GeneralHelper.IsValidEmail(EmailInput) || GeneralHelper.IsValidTelephoneNumber(TelephoneInput);
        }

        private void RegisterMainWindowPreviewKeyDown()
        {
            // Attaches only when the application's main window is a MainWindow; otherwise nothing
            // is registered, and the later detach calls have nothing to remove.
            if (Application.Current.MainWindow is MainWindow mw)
            {
                mw.PreviewKeyDown += Mw_PreviewKeyDown;
            }
        }

        /// <summary>
        /// Moves focus to the password box whenever a key is pressed while the password popup is
        /// shown; for any other popup the key is left alone.
        /// </summary>
        private void Mw_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (ShowPasswordCheckPopup)
            {
                (sender as MainWindow).CheckPasswordPopup.PasswordTextBox.Focus();
            }
        }

        private void ClearPasswordBoxes(MainWindow mw)
        {
            mw.CheckPasswordPopup.PasswordTextBox.Clear();
        }

        /// <summary>
        /// Clears only the create inputs and the type; _requestedEmail and the validation popup are
        /// left as they are.
        /// </summary>
        private void ResetCreateDialog()
        {
            EmailInput = string.Empty;
            TelephoneInput = string.Empty;
            CurrentAccountType = null;
        }
    }
}
