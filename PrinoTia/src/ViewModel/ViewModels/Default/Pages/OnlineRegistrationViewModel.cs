/*
 * Collects name, e-mail and terms consent for online registration and drives the request. Each
 * field setter validates its value and recomputes IsRequestRegistrationCommandEnabled, which is
 * also the command's CanExecute. RequestRegistration runs StartRegistration, which shows the wait
 * page, builds or updates the User and tries online registration. If that does not report
 * Registered, it asks for an activation link and maps the link status to the success, soft error
 * or fatal error messages. Every page change goes through mediator messages, and the User in _user
 * is reused and updated across attempts.
 */
using AlbeLix.Commands;
using AlbeLix.Helper;
using AlbeLix.Models;
using AlbeLix.ViewModels;
using AbLanguage.Interface;
using AbLog.Commons.Interfaces;
using PrinoTia.Model.Interfaces;
using PrinoTia.Model.Models;
using PrinoTia.Model.Providers.Interfaces;
using PrinoTia.Model.Registration.Enums;
using PrinoTia.Model.Registration.Remote.Enums;
using PrinoTia.Model.Registration.Remote.Models;
using PrinoTia.ViewModel.Interfaces.Pages;
using PrinoTia.ViewModel.Mediator.Interfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace PrinoTia.ViewModel.ViewModels.Default.Pages
{
    public class OnlineRegistrationViewModel : BaseViewModel, IOnlineRegistrationViewModel
    {
        private IRegistrationManager _registrationManager;
        private IEmailValidationProvider _emailValidationProvider;
        private IMediator _mediator;

        private IAbLog _log;
        private AppInformation _appInformation;
        private CultureInfo _cultureInfo;

        private CancellationToken _cancellationToken;
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Loaded from the registration manager at construction and replaced by
        /// CreateUserIfNecessary on each request, so it is null only before the first request when
        /// no stored user exists.
        /// </summary>
        private User _user;

        

        private ILanguage _language;

        private string _firstName;
        public string FirstName
        {
            get => _firstName;
            set
            {
                SetProperty(ref _firstName, value);
                EvaluateStatus();
            }
        }

        private string _lastName;
        public string LastName
        {
            get => _lastName;
            set
            {
               SetProperty(ref _lastName, value);
                EvaluateStatus();
            }
        }

        private string _email;
        public string Email
        {
            get => _email;
            set
            {
                // Validation runs before the value is stored, so the Email error entry is already
                // current when EvaluateStatus reads HasErrors just after.
                ValidateEmail(value);
                SetProperty(ref _email, value);
                EvaluateStatus();
            }
        }

        /// <summary>
        /// True only when Email is not blank, no property has validation errors and the terms are
        /// ticked; for example, a valid address with the terms unticked leaves it false.
        /// </summary>
        private void EvaluateStatus()
        {
            IsRequestRegistrationCommandEnabled = !string.IsNullOrWhiteSpace(Email) && !HasErrors && TermsAccepted;
        }

        private string _applicationName;
        public string ApplicationName
        {
            get => _applicationName;
            set => SetProperty(ref _applicationName, value);
        }

        private bool _isRequestRegistrationCommandEnabled;
        public bool IsRequestRegistrationCommandEnabled
        {
            get => _isRequestRegistrationCommandEnabled;
            set => SetProperty(ref _isRequestRegistrationCommandEnabled, value);
        }

        private bool _termsAccepted;
        public bool TermsAccepted
        {
            get => _termsAccepted;
            set
            {
                SetProperty(ref _termsAccepted, value);
                EvaluateStatus();
            }
        }

        public ICommand RequestRegistrationCommand { get; set; }
        public ICommand OpenUrlCommand { get; set; }
        public ICommand ShowUnlockKeyViewCommand { get; set; }

        public OnlineRegistrationViewModel(IRegistrationManager registrationManager, IEmailValidationProvider emailValidationProvider,
            IMediator mediator, IAbLog log, AppInformation appInformation, CultureInfo cultureInfo, ILanguage language)
        {
            // The CanExecute lambda reads IsRequestRegistrationCommandEnabled, so the button
            // follows whatever EvaluateStatus last computed.
            RequestRegistrationCommand = new RelayCommand(RequestRegistration, x => IsRequestRegistrationCommandEnabled);
            ShowUnlockKeyViewCommand = new RelayCommand(ShowUnlockKeyView);
            OpenUrlCommand = new RelayCommand(OpenUrl);
            ApplicationName = appInformation.Title;
            IsRequestRegistrationCommandEnabled = false;
            // Setting TermsAccepted already runs EvaluateStatus, which reads only Email, HasErrors
            // and TermsAccepted, so the fields assigned below don't affect it.
            TermsAccepted = false;
            _language = language;
            _cancellationTokenSource = new CancellationTokenSource();
            _cancellationToken = _cancellationTokenSource.Token;
            _log = log;
            _mediator = mediator;
            _registrationManager = registrationManager;

            _user = _registrationManager.GetUser();
            PrefillUserInformation(_user);

            _emailValidationProvider = emailValidationProvider;
            _cultureInfo = cultureInfo;
            _appInformation = appInformation;
        }

        private void PrefillUserInformation(User user)
        {
            if (user == null)
                return;

            // Writes the backing fields directly, so the prefilled values raise no property change
            // and skip e-mail validation; the command stays disabled until a field is edited or
            // the terms are ticked.
            _email = user.Email;
            _firstName = user.FirstName;
            _lastName = user.LastName;
        }

        private void ShowUnlockKeyView(object obj)
        {
            _mediator.NotifyColleagues("ShowUnlockKeyView");
        }

        private void OpenUrl(object obj)
        {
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

        /// <summary>
        /// Fire and forget: the continuation runs only when StartRegistration faults, logging the
        /// exception and sending the fatal error message with no response object.
        /// </summary>
        public void RequestRegistration(object obj)
        {
            StartRegistration().ContinueWith(task =>
            {
               
                _log.Fatal("Online Registration failed completely", task.Exception);
                _mediator.NotifyColleagues("ShowFatalErrorView");
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        private async Task StartRegistration()
        {
            // Switches the visible page to the wait page before any network call.
            _mediator.NotifyColleagues("ShowPleaseWaitView");
            _user = CreateUserIfNecessary(_user);
            // Passes the current user; if the program already counts as registered, no activation
            // link is requested.
            var status = await _registrationManager.RegisterProgramOnline(_appInformation, _cultureInfo, _cancellationToken, _user);

            switch (status)
            {
                case RegistrationStatus.Registered:
                    _mediator.NotifyColleagues("ShowSuccessView");
                    return;
                default:
                    break;
            }

            // Any other status, such as WaitingForActivation or Unregistered, falls through to
            // requesting a fresh activation link.
            var response = await _registrationManager.SendActivationLink(_user, _appInformation, _cultureInfo, _cancellationToken);

            // Only InvalidInformation counts as a soft error the user can correct. Invalid access
            // token, too many requests, server and unknown statuses all go to the fatal error
            // page, each with the response attached.
            switch (response.ActivationLinkStatus)
            {
                case ActivationLinkStatus.InvalidInformation:
                    _log?.Warn("Activation link could not be sent (Invalid information)");
                    SoftError(response);
                    break;
                case ActivationLinkStatus.InvalidAccessToken:
                    _log?.Warn("Activation link could not be sent (Invalid access token)");
                    FatalError(response);
                    break;
                case ActivationLinkStatus.TooManyRequests:
                    _log?.Warn("Activation link could not be sent (Too many requests)");
                    FatalError(response);
                    break;
                case ActivationLinkStatus.ServerError:
                    _log?.Warn("Activation link could not be sent (Server error)");
                    FatalError(response);
                    break;
                case ActivationLinkStatus.Created:
                    _log?.Info("Activation link successfully sent.");
                    Success();
                    break;
                default:
                    _log?.Warn("Activation link could not be sent (Unknown error)");
                    FatalError(response);
                    break;
            }
        }

        private void Success()
        {
            // The user is published first, so listeners already have it when the waiting page
            // shows and polling starts.
            _mediator.NotifyColleagues("RefreshUserInstance", _user);
            _mediator.NotifyColleagues("ShowWaitingForActivation");
            _mediator.NotifyColleagues("StartPollingForActivation");
        }

        private void SoftError(SendActivationLinkResponse response)
        {
            _mediator.NotifyColleagues("ShowSoftErrorView", response);
        }

        private void FatalError(SendActivationLinkResponse response)
        {
            _mediator.NotifyColleagues("ShowFatalErrorView", response);
        }

        /// <summary>
        /// Reuses the stored user when there is one. Example: stored Email "old@x" and form Email
        /// "new@x" give a user with "new@x". The comparison is ordinal and case-sensitive, so "A@x"
        /// against "a@x" is also replaced.
        /// </summary>
        private User CreateUserIfNecessary(User user)
        {
            if (user == null)
                user = new User { Email = Email, FirstName = FirstName, LastName = LastName };

            if (string.IsNullOrWhiteSpace(user.Email) || !string.Equals(Email, user.Email))
                user.Email = Email;

            // The form shows the stored names, so what it holds now is what the person wants sent.
            user.FirstName = FirstName;
            user.LastName = LastName;

            return user;
        }

        /// <summary>
        /// propertyName comes from the caller, so the Email setter files its errors under "Email".
        /// The old entry is removed first so errors never pile up, and ErrorsChanged fires in both
        /// branches so a binding also clears a stale error. The provider's task is waited on
        /// through Result, so the setter returns only after validation finishes.
        /// </summary>
        private bool ValidateEmail(string value, [CallerMemberName] string propertyName = null)
        {
            if (string.IsNullOrEmpty(propertyName)) throw new ArgumentNullException();

            if (PropErrors.ContainsKey(propertyName)) PropErrors.Remove(propertyName);

            var result = _emailValidationProvider.IsEmailValid(value, true).Result;

            if (!result)
            {
                PropErrors.Add(propertyName, new List<string> { _language.GetTranslation("PrinoTia", "PrinoTia.ErrorEmail") });
                InvokeErrorsChanged(propertyName);
                return false;
            }
            else
            {
                InvokeErrorsChanged(propertyName);
                return true;
            }
        }

        /// <summary>
        /// Follows the same pattern as ValidateEmail but calls no provider: false yields the
        /// translated terms error under the caller's property name.
        /// </summary>
        private bool ValidateTerms(bool value, [CallerMemberName] string propertyName = null)
        {
            if (string.IsNullOrEmpty(propertyName)) throw new ArgumentNullException();

            if (PropErrors.ContainsKey(propertyName)) PropErrors.Remove(propertyName);

            if (!value)
            {
                PropErrors.Add(propertyName, new List<string> { _language.GetTranslation("PrinoTia", "PrinoTia.ErrorTerms") });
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
