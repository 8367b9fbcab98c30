/*
 * Registers the program offline with an unlock key typed by the user. Setting UnlockCode checks
 * the key against the application name through the unlock key provider and records a translated
 * error if it fails. UnlockCode and TermsAccepted both recompute IsUnlockCodeCommandEnabled, which
 * the unlock command uses as its CanExecute. UnlockProgram runs the offline registration as a task
 * and shows the success page when it returns, or logs and shows the fatal error page when it
 * throws. ShowOnlineRegistrationViewCommand switches back to the online form through the mediator.
 */
using AlbeLix.Commands;
using AlbeLix.Helper;
using AlbeLix.Models;
using AlbeLix.ViewModels;
using AbLanguage.Interface;
using AbLog.Commons.Interfaces;
using PrinoTia.Model.Interfaces;
using PrinoTia.Model.Providers.Interfaces;
using PrinoTia.ViewModel.Interfaces.Pages;
using PrinoTia.ViewModel.Mediator.Interfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;

namespace PrinoTia.ViewModel.ViewModels.Default.Pages
{
    public class UnlockKeyViewModel : BaseViewModel, IUnlockKeyViewModel
    {
        private AppInformation _appInformation;
        private CultureInfo _cultureInfo;
        private IAbLog _log;
        private IMediator _mediator;
        private IUnlockKeyValidationProvider _unlockKeyValidationProvider;
        private IRegistrationManager _registrationManager;

        private string _contactUrl;
        private bool _termsAccepted;
        private string _unlockCode;
        private bool _isUnlockCodeCommandEnabled;
        private ILanguage _language;

        private string _applicationTitle;

        public bool TermsAccepted
        {
            get => _termsAccepted;
            set
            {
                SetProperty(ref _termsAccepted, value);
                EvaluateStatus();
            }
        }

        public string UnlockCode
        {
            get => _unlockCode;
            set
            {
                // The value is stored, then validated, then evaluated; EvaluateStatus reads
                // HasErrors, so the error entry must be updated before it runs.
                SetProperty(ref _unlockCode, value);
                ValidateUnlockKey(value);
                EvaluateStatus();
            }
        }

        public bool IsUnlockCodeCommandEnabled
        {
            get => _isUnlockCodeCommandEnabled;
            set => SetProperty(ref _isUnlockCodeCommandEnabled, value);
        }

        public string ContactUrl
        {
            get => _contactUrl;
            set => SetProperty(ref _contactUrl, value);
        }

        public string ApplicationTitle
        {
            get => _applicationTitle;
            set => SetProperty(ref _applicationTitle, value);
        }

        public ICommand ShowOnlineRegistrationViewCommand { get; set; }
        public ICommand UnlockCodeCommand { get; set; }
        public ICommand OpenUrlCommand { get; set; }

        public UnlockKeyViewModel(IUnlockKeyValidationProvider unlockKeyValidationProvider, IMediator mediator, IAbLog log,
            IRegistrationManager registrationManager, AppInformation appInformation, CultureInfo cultureInfo, ILanguage language,
            string contactUrl)
        {


            // cultureInfo and contactUrl are not checked and may be null.
            Guard.ThrowIfNull(unlockKeyValidationProvider, nameof(unlockKeyValidationProvider));
            Guard.ThrowIfNull(mediator, nameof(mediator));
            Guard.ThrowIfNull(log, nameof(log));
            Guard.ThrowIfNull(appInformation, nameof(appInformation));
            Guard.ThrowIfNull(registrationManager, nameof(registrationManager));
            Guard.ThrowIfNull(language, nameof(language));

            UnlockCodeCommand = new RelayCommand(UnlockProgram, x => IsUnlockCodeCommandEnabled);
            ShowOnlineRegistrationViewCommand = new RelayCommand(ShowOnlineRegistrationView);
            OpenUrlCommand = new RelayCommand(OpenUrl);
            // Starts disabled until a valid key and accepted terms are both in place.
            IsUnlockCodeCommandEnabled = false;
            _language = language;

            _registrationManager = registrationManager;
            _unlockKeyValidationProvider = unlockKeyValidationProvider;
            _mediator = mediator;
            _log = log;
            _appInformation = appInformation;
            _cultureInfo = cultureInfo;
            _contactUrl = contactUrl;
            ApplicationTitle = _appInformation.Title;
        }

        public void OpenUrl(object obj)
        {
            // A non-string or blank parameter is ignored; a failing launch is logged rather than
            // thrown.
            if (!(obj is string url) || string.IsNullOrWhiteSpace(url))
                return;

            try
            {
                InternetHelper.OpenUrl(url);
            }
            catch (Exception e)
            {
                _log.Error("Error while launching url", e);
            }

        }

        public void UnlockProgram(object obj)
        {
            // Only a faulted task reaches the continuation, which logs the exception and sends the
            // fatal error message with no response attached.
            StartOfflineRegistration().ContinueWith(task =>
            {
                _log.Fatal("Online Registration failed completely", task.Exception);
                _mediator.NotifyColleagues("ShowFatalErrorView");
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        private Task StartOfflineRegistration()
        {
            return Task.Factory.StartNew(
                () =>
                {
                    // ShowSuccessView is sent only if RegisterProgramOffline returns without
                    // throwing.
                    _registrationManager.RegisterProgramOffline(_appInformation);
                    _mediator.NotifyColleagues("ShowSuccessView");
                });
        }

        public void ShowOnlineRegistrationView(object obj)
        {
            _mediator.NotifyColleagues("ShowOnlineRegistrationView");
        }

        private void EvaluateStatus()
        {
            // The provider is asked again even though the setter just validated. With an empty or
            // invalid key the first term is false, and the command stays disabled whatever the
            // terms say.
            IsUnlockCodeCommandEnabled = _unlockKeyValidationProvider.ValidateUnlockKey(_appInformation.AppName, UnlockCode) && !HasErrors && TermsAccepted;
        }

        /// <summary>
        /// Runs with propertyName "UnlockCode" when called from the setter. The previous entry is
        /// dropped, the provider checks the key for _appInformation.AppName, and a failure adds one
        /// translated message. ErrorsChanged fires either way, so bound controls drop the error
        /// once the key becomes valid.
        /// </summary>
        private bool ValidateUnlockKey(string value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (string.IsNullOrEmpty(propertyName)) throw new ArgumentNullException();

            if (PropErrors.ContainsKey(propertyName)) PropErrors.Remove(propertyName);

            var result = _unlockKeyValidationProvider.ValidateUnlockKey(_appInformation.AppName, value);

            if (!result)
            {
                PropErrors.Add(propertyName, new List<string> { _language.GetTranslation("PrinoTia", "PrinoTia.ValidateUnlockKey") });
                InvokeErrorsChanged(propertyName);
                return false;
            }
            else
            {
                InvokeErrorsChanged(propertyName);
                return true;
            }
        }
    }
}
