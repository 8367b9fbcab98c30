/*
 * Backs the registration form where the user enters a license key and accepts the terms; with the
 * lite registration feature on, the form also takes an email address and name. Each input setter
 * validates where needed, stores the value and recomputes whether the request command is enabled.
 * Requesting registration activates the license unless it is already valid. It then registers
 * online and, if that is not yet complete, sends an activation link. Every outcome is reported
 * through mediator messages that switch the registration window's page or start activation
 * polling. License rejections are shown on the form itself.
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

namespace PrinoTia.ViewModel.ViewModels.License.Pages
{
	public class LicenseOnlineRegistrationViewModel : BaseViewModel, IOnlineRegistrationViewModel
	{
		#region Fields

		#region Services
		private readonly IRegistrationManager _registrationManager;
		private readonly IEmailValidationProvider _emailValidationProvider;
		private readonly IAbLog _log;
		private readonly IMediator _mediator;
		private readonly ILanguage _language;
		#endregion

		private readonly AppInformation _appInformation;
		private readonly CultureInfo _cultureInfo;
		
		private bool _isRequestRegistrationCommandEnabled;
		private bool _showErrorMessage;
		private bool _showUserInputElements;
		private bool _termsAccepted;

		private string _email;
		private string _errorMessage;
		private string _firstName;
		private string _lastName;
		private string _license;
		/// <summary>
		/// Created in the constructor and not cancelled in this class; it is passed to every online
		/// call made here.
		/// </summary>
		private CancellationToken _cancellationToken;
		private CancellationTokenSource _cancellationTokenSource;
		/// <summary>
		/// The user stored by the registration manager, if any; StartRegistration replaces a
		/// missing one with a user built from the form.
		/// </summary>
		private User _user;
		#endregion

		#region Properties

		public string Email
		{
			get => _email;
			set
			{
				// Validation runs before the value is stored, so the error list is already updated
				// when EvaluateStatus runs.
				ValidateEmail(value);
				SetProperty(ref _email, value);
				EvaluateStatus();
			}
		}

		public string ErrorMessage
		{
			get => _errorMessage;
			set => SetProperty(ref _errorMessage, value);
		}

		public string FirstName
		{
			get => _firstName;
			set
			{
				SetProperty(ref _firstName, value);
				EvaluateStatus();
			}
		}

		public string LastName
		{
			get => _lastName;
			set
			{
				SetProperty(ref _lastName, value);
				EvaluateStatus();
			}
		}

		public string License
		{
			get => _license;
			set
			{
				// A blank key records a translated error before the value is stored.
				ValidateLicense(value);
				SetProperty(ref _license, value);
				EvaluateStatus();
			}
		}

		public bool IsRequestRegistrationCommandEnabled
		{
			get => _isRequestRegistrationCommandEnabled;
			set => SetProperty(ref _isRequestRegistrationCommandEnabled, value);
		}

		public bool ShowErrorMessage
		{
			get => _showErrorMessage;
			set => SetProperty(ref _showErrorMessage, value);
		}

		public bool ShowUserInputElements
		{
			get => _showUserInputElements;
			set => SetProperty(ref _showUserInputElements, value);
		}

		public bool TermsAccepted
		{
			get => _termsAccepted;
			set
			{
				SetProperty(ref _termsAccepted, value);
				EvaluateStatus();
			}
		}

		public string ApplicationName => _appInformation.Title;

		public ICommand? RequestRegistrationCommand { get; set; }
		public ICommand? OpenUrlCommand { get; set; }
		
		#endregion


		/// <summary>
		/// Ctor
		/// </summary>
		public LicenseOnlineRegistrationViewModel(
			IRegistrationManager registrationManager,
			IEmailValidationProvider emailValidationProvider,
			IMediator mediator,
			IAbLog log,
			AppInformation appInformation,
			CultureInfo cultureInfo,
			ILanguage language)
		{
			_registrationManager = registrationManager;
			_emailValidationProvider = emailValidationProvider;
			_mediator = mediator;
			_log = log;
			_appInformation = appInformation;
			_cultureInfo = cultureInfo;
			_language = language;

			_user = _registrationManager.GetUser();
			// Prefilling writes backing fields directly, so stored values get no validation or
			// change notification until the user edits them.
			PrefillUserInformation(_user);

			_cancellationTokenSource = new CancellationTokenSource();
			_cancellationToken = _cancellationTokenSource.Token;

			_mediator.Register("RefreshRegistrationForm", RefreshRegistrationForm);
			// The command's can-execute reads the enabled flag that EvaluateStatus keeps up to
			// date.
			RequestRegistrationCommand = new RelayCommand(
				param => this.RequestRegistration(param), 
				x => IsRequestRegistrationCommandEnabled);

			OpenUrlCommand = new RelayCommand(OpenUrl);
		}


		#region Methods

		private void RefreshRegistrationForm(object obj)
		{
			// The payload must be a boxed bool; the registration window sends true when online
			// registration is not complete.
			ShowUserInputElements = (bool)obj;
			EvaluateStatus();
		}

		private void PrefillUserInformation(User user)
		{
			if (user == null)
				return;

			_email = user.Email;
			_firstName = user.FirstName;
			_lastName = user.LastName;
		}

		private void EvaluateStatus()
		{
			// Example: with the lite feature on and inputs shown, the button needs an email, a
			// license, no errors and accepted terms. With inputs hidden, an empty email no longer
			// blocks it.
			if (this._appInformation.Features.LiteRegistration == true &&
			    this.ShowUserInputElements == true)
			{
				this.IsRequestRegistrationCommandEnabled = !string.IsNullOrWhiteSpace(Email) &&
				                                           !string.IsNullOrWhiteSpace(License) &&
				                                           !HasErrors &&
				                                           TermsAccepted;
			}
			else
			{
				this.IsRequestRegistrationCommandEnabled = !string.IsNullOrWhiteSpace(License) &&
				                                           !HasErrors &&
				                                           TermsAccepted;
			}
		}

		private void OpenUrl(object obj)
		{
			if (!(obj is string url)) return;
			if (string.IsNullOrWhiteSpace(url)) return;
			try
			{
				InternetHelper.OpenUrl(url);
			}
			catch (Exception ex)
			{
				_log.Error("Error while launching url", ex);
			}
		}

		#endregion

		#region Methods

		public void RequestRegistration(object obj)
		{
			// Runs unawaited; only an exception escaping StartRegistration reaches this
			// continuation, which logs it and shows the fatal error page.
			StartRegistration().ContinueWith(task =>
			{
				_log.Fatal("Online Registration failed completely", task.Exception);
				_mediator.NotifyColleagues("ShowFatalErrorView");
			}, TaskContinuationOptions.OnlyOnFaulted);
		}

		private async Task StartRegistration()
		{
			// The wait page stays up while activation and online calls run.
			_mediator.NotifyColleagues("ShowPleaseWaitView");

			// Builds or updates the user before any call, so the online steps carry the current
			// form email.
			_user = CreateUserIfNecessary(_user);

			// Only a successful activation continues to online registration; rejections return to
			// the form with a message.
			var licenseResponse = await HandleLicenseActivation();

			switch (licenseResponse.LicenseStatus)
			{
				case LicenseStatus.Activated:
					_log?.Info("License successfully activated");

					if (this._appInformation.Features.LiteRegistration == true)
					{
						// A Registered result finishes on the success page without sending an
						// activation link.
						var status = await _registrationManager.RegisterProgramOnline(_appInformation, _cultureInfo, _cancellationToken, _user);

						switch (status)
						{
							case RegistrationStatus.Registered:
								this._mediator.NotifyColleagues("ShowSuccessView");
								return;

							case RegistrationStatus.WaitingForActivation:
							// Any other status, listed or not, requests an activation link.
							default:
								var response = await _registrationManager.SendActivationLink(_user, _appInformation, _cultureInfo, _cancellationToken);
								switch (response.ActivationLinkStatus)
								{
									// Only invalid information counts as a soft error; every other
									// failed link status goes to the fatal error page.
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

								break;
						}
					}
					else
					{
						_mediator.NotifyColleagues("ShowSuccessView");
					}
					break;
				case LicenseStatus.NotAcceptable:
					// Each license rejection keeps the user on the form with a translated message
					// instead of an error page.
					ShowErrorMessage = true;
					ErrorMessage = _language.GetTranslation("PrinoTia", "PrinoTia.LicenseInvalid.General");

					_log?.Warn("License could not be activated (#1)");
					_mediator.NotifyColleagues("ShowOnlineRegistrationView");
					break;
				case LicenseStatus.CampaignInactiveOrTooManyActivations:
					ShowErrorMessage = true;
					ErrorMessage = _language.GetTranslation("PrinoTia", "PrinoTia.LicenseInvalid.CampaignInactiveOrTooManyActivations");

					_log?.Warn("License could not be activated (#2)");
					_mediator.NotifyColleagues("ShowOnlineRegistrationView");
					break;
				case LicenseStatus.CampaignOrLicenseExpired:
					ShowErrorMessage = true;
					ErrorMessage = _language.GetTranslation("PrinoTia", "PrinoTia.LicenseInvalid.CampaignOrLicenseExpired");

					_log?.Warn("License could not be activated (#3)");
					_mediator.NotifyColleagues("ShowOnlineRegistrationView");
					break;
				case LicenseStatus.InvalidAccessToken:
					_log?.Warn("License could not be activated (#4)");
					FatalError(licenseResponse);
					break;
				case LicenseStatus.ServerError:
					_log?.Warn("License could not be activated (#5)");
					FatalError(licenseResponse);
					break;
				case LicenseStatus.Unknown:
					_log?.Warn($"License could not be activated (#6) {licenseResponse.Message}");
					FatalError(licenseResponse);
					break;
				default:
					_log?.Warn("License could not be activated (#7)");
					// An unlisted status has no response to forward.
					FatalError(null);
					break;
			}
		}

		private async Task<LicenseResponse> HandleLicenseActivation()
		{
			// An already valid license skips activation and is handled as if it had just been
			// activated.
			var licenseAlreadyActivated = await _registrationManager.IsLicenseValid(_appInformation);

			if (licenseAlreadyActivated)
			{
				return new LicenseResponse(LicenseStatus.Activated);
			}

			// Uses the key currently held in the License property.
			return await _registrationManager.ActivateLicense(License, _appInformation);
		}

		private void Success()
		{
			// Order matters: the waiting page needs the user before it shows and before polling
			// reads the user's email.
			_mediator.NotifyColleagues("RefreshUserInstance", _user);
			_mediator.NotifyColleagues("ShowWaitingForActivation");
			_mediator.NotifyColleagues("StartPollingForActivation");
		}

		private void SoftError(object response)
		{
			_mediator.NotifyColleagues("ShowSoftErrorView", response);
		}

		private void FatalError(object response)
		{
			_mediator.NotifyColleagues("ShowFatalErrorView", response);
		}

		private User CreateUserIfNecessary(User user)
		{
			// A stored user keeps its own names; only a new user takes first and last name from
			// the form.
			var useThisUser = user ?? new User
			{
				Email = Email,
				FirstName = FirstName,
				LastName = LastName,
			};

			// The result always carries the form's email. Example: a stored user whose address was
			// edited on the form gets the edited address.
			if (string.IsNullOrWhiteSpace(useThisUser.Email) == true || 
				string.Equals(Email, useThisUser.Email) == false)
			{
				useThisUser.Email = Email;
			}

			return useThisUser;
		}

		#endregion

		#region Validation

		private bool ValidateEmail(string value, [CallerMemberName] string propertyName = null)
		{
			if (string.IsNullOrEmpty(propertyName))
			{
				// CallerMemberName supplies the property name, so this throws only when a caller
				// passes an empty name explicitly.
				throw new ArgumentNullException();
			}

			// Old errors for the property are cleared first, so each call reflects only the latest
			// value.
			if (PropErrors.ContainsKey(propertyName))
			{
				PropErrors.Remove(propertyName);
			}

			var result = _emailValidationProvider
								 .IsEmailValid(value, true)
								 .Result;

			if (result == false)
			{
				PropErrors.Add(propertyName, new List<string> { _language.GetTranslation("PrinoTia", "PrinoTia.ErrorEmail") });
				InvokeErrorsChanged(propertyName);
				return false;
			}

			// ErrorsChanged is raised on success too, so a cleared error also reaches the bound
			// view.
			InvokeErrorsChanged(propertyName);
			return true;
		}

		private bool ValidateLicense(string value, [CallerMemberName] string propertyName = null)
		{
			if (string.IsNullOrEmpty(propertyName))
			{
				throw new ArgumentNullException();
			}

			if (PropErrors.ContainsKey(propertyName))
			{
				PropErrors.Remove(propertyName);
			}

			// Only blankness is checked here; ActivateLicense decides whether the key is accepted.
			var result = !string.IsNullOrWhiteSpace(value);

			if (!result)
			{
				PropErrors.Add(propertyName, new List<string> { _language.GetTranslation("PrinoTia", "PrinoTia.ErrorLicense") });
				InvokeErrorsChanged(propertyName);
				return false;
			}

			InvokeErrorsChanged(propertyName);
			return true;
		}

		private bool ValidateTerms(bool value, [CallerMemberName] string propertyName = null)
		{
			if (string.IsNullOrEmpty(propertyName))
			{
				throw new ArgumentNullException();
			}

			if (PropErrors.ContainsKey(propertyName))
			{
				PropErrors.Remove(propertyName);
			}

			if (!value)
			{
				PropErrors.Add(propertyName, new List<string> { _language.GetTranslation("PrinoTia", "PrinoTia.ErrorTerms") });
				InvokeErrorsChanged(propertyName);
				return false;
			}

			InvokeErrorsChanged(propertyName);
			return true;
		}

		#endregion
	}
}
