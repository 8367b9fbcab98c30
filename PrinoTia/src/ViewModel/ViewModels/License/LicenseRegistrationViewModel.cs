/*
 * Hosts the license registration window and picks the page it shows by setting SelectedView to a
 * page name, in answer to mediator messages from its pages. Register and GetRegistrationStatus
 * combine a local license check with an online registration check. They then tell the form whether
 * user details are needed and pick the starting page. When activation is pending, they also hand
 * the stored user to the waiting page and start its polling. Closing cancels the shared token used
 * for online calls and tells the waiting page to stop polling.
 */
using AlbeLix.Helper;
using AlbeLix.Models;
using AlbeLix.ViewModels;
using AbLog.Commons.Interfaces;
using PrinoTia.Model.Interfaces;
using PrinoTia.Model.Registration.Enums;
using PrinoTia.Model.Registration.Remote.Enums;
using PrinoTia.ViewModel.Interfaces;
using PrinoTia.ViewModel.Mediator.Interfaces;
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace PrinoTia.ViewModel.ViewModels.License
{
	public class LicenseRegistrationViewModel : BaseViewModel, IDisposable, IRegistrationViewModel
	{
		private readonly IAbLog _log;
		private readonly IRegistrationManager _registrationManager;
		private readonly AppInformation _appInformation;
		private readonly IMediator _mediator;
		/// <summary>
		/// One source per instance; once it is cancelled, every later online call from this view
		/// model receives a cancelled token.
		/// </summary>
		private readonly CancellationTokenSource _cancellationTokenSource;
		/// <summary>
		/// Starts with an empty handler so Invoke works when nobody has subscribed.
		/// </summary>
		public event EventHandler<RegistrationStatus> CloseRegistrationWindowHandler = (a,b) => { };
		private CancellationToken _cancellationToken;
		private string? _selectedView;

		public string? SelectedView
		{
			get { return _selectedView; }
			set { SetProperty(ref _selectedView, value); }
		}

		public LicenseRegistrationViewModel(
			AppInformation appInformation,
			IAbLog log,
			IMediator mediator,
			IRegistrationManager registration)
		{
			Guard.ThrowIfNull(log);
			Guard.ThrowIfNull(registration);
			Guard.ThrowIfNull(appInformation);

			_log = log;
			_registrationManager = registration;
			_appInformation = appInformation;
			_mediator = mediator;

			_cancellationTokenSource = new CancellationTokenSource();
			_cancellationToken = _cancellationTokenSource.Token;

			// The page view models send these names to switch the displayed page or close the
			// window.
			_mediator.Register("ShowPleaseWaitView", ShowPleaseWaitView);
			_mediator.Register("ShowWaitingForActivation", ShowWaitingForActivationView);
			_mediator.Register("ShowOnlineRegistrationView", ShowOnlineRegistrationView);
			_mediator.Register("ShowSuccessView", ShowSuccessView);
			_mediator.Register("ShowFatalErrorView", ShowFatalError);
			_mediator.Register("ShowSoftErrorView", ShowSoftError);
			_mediator.Register("CloseOnlineRegistrationWindow", CloseRegistrationWindow);
			_mediator.Register("CloseRegistration", CloseRegistration);

			// The wait page stays visible until Register or GetRegistrationStatus chooses the real
			// one.
			ShowPleaseWaitView(null);
		}


		public void SetViewBasedOnRegistrationStatus(RegistrationStatus status)
		{
			switch (status)
			{
				case RegistrationStatus.Registered:
					ShowSuccessView(null);
					break;
				case RegistrationStatus.WaitingForActivation:
					// The user is sent before polling starts, because the waiting page reads the
					// user's email in its first poll.
					_mediator.NotifyColleagues("RefreshUserInstance", _registrationManager.GetUser());
					_mediator.NotifyColleagues("StartPollingForActivation");
					ShowWaitingForActivationView(null);
					break;
				case RegistrationStatus.Unregistered:
					ShowOnlineRegistrationView(null);
					break;
				// Any status not listed above is treated like an unregistered program and shows
				// the form.
				default:
					ShowOnlineRegistrationView(null);
					break;
			}
		}

		/// <summary>
		/// validate if license is valid and register program online at the same time
		/// </summary>
		public virtual async Task<RegistrationStatus> Register(CultureInfo cultureInfo)
		{
			Guard.ThrowIfNull(cultureInfo);

			var isLicenseValid = await _registrationManager.IsLicenseValid(_appInformation);
			// Without the lite registration feature no online call is made and the online status
			// counts as Registered, so only the license decides.
			var currentRegistrationStatus =
				_appInformation.Features.LiteRegistration
					? await _registrationManager.RegisterProgramOnline(_appInformation, cultureInfo, _cancellationToken)
					: RegistrationStatus.Registered;

			RegistrationStatus status;

			// Example: a valid license with online WaitingForActivation gives
			// WaitingForActivation, while an invalid license gives Unregistered whatever the
			// online result was.
			if (isLicenseValid && currentRegistrationStatus == RegistrationStatus.Registered)
			{
				status = RegistrationStatus.Registered;
			}
			else if (isLicenseValid && currentRegistrationStatus == RegistrationStatus.WaitingForActivation)
			{
				status = RegistrationStatus.WaitingForActivation;
			}
			else
			{
				status = RegistrationStatus.Unregistered;
			}

			//Evaluate current registration state and decide which view to display for the user

			_mediator.NotifyColleagues("RefreshRegistrationForm", currentRegistrationStatus != RegistrationStatus.Registered);

			// Runs after the form was told whether to ask for user details, which is true whenever
			// the online status is anything but Registered.
			SetViewBasedOnRegistrationStatus(status);
			return status;

		}

		public virtual void CloseRegistration()
		{
			// Cancels pending online calls; unlike the mediator handler further down, it does not
			// stop activation polling.
			_cancellationTokenSource?.Cancel();
		}


		/// <summary>
		/// Same evaluation, form flag and page choice as Register, without the null check on the
		/// culture.
		/// </summary>
		public virtual async Task<RegistrationStatus> GetRegistrationStatus(CultureInfo cultureInfo)
		{
			var isLicenseValid = await _registrationManager.IsLicenseValid(_appInformation);

			var isEmailRegistered = _appInformation.Features.LiteRegistration
				? await _registrationManager.RegisterProgramOnline(_appInformation, cultureInfo, _cancellationToken)
				: RegistrationStatus.Registered;

			RegistrationStatus status;
			if (isLicenseValid && isEmailRegistered == RegistrationStatus.Registered)
			{
				status = RegistrationStatus.Registered;
			}
			else if (isLicenseValid && isEmailRegistered == RegistrationStatus.WaitingForActivation)
			{
				status = RegistrationStatus.WaitingForActivation;
			}
			else
			{
				status = RegistrationStatus.Unregistered;
			}

			// True asks the online registration form to show its email and name fields.
			_mediator.NotifyColleagues("RefreshRegistrationForm", isEmailRegistered != RegistrationStatus.Registered);
			SetViewBasedOnRegistrationStatus(status);
			return status;
		}

		/// <summary>
		/// Soft and fatal errors share one page, and the payload is ignored.
		/// </summary>
		public void ShowSoftError(object obj)
		{
			SelectedView = "ErrorView";
		}

		public void ShowFatalError(object obj)
		{
			SelectedView = "ErrorView";
		}

		public void ShowSuccessView(object obj)
		{
			SelectedView = "SuccessView";
		}

		public void ShowUnlockKeyView(object obj)
		{
		}

		public void ShowPleaseWaitView(object obj)
		{
			SelectedView = "PleaseWaitView";
		}

		public void ShowOnlineRegistrationView(object obj)
		{
			SelectedView = "OnlineRegistrationView";
		}

		public void ShowWaitingForActivationView(object obj)
		{
			SelectedView = "WaitingForActivationView";
		}

		private void CloseRegistration(object obj)
		{
			// Cancels online calls first, then asks the waiting page to stop polling and its
			// lockout timer.
			_cancellationTokenSource.Cancel();
			_mediator.NotifyColleagues("StopPollingForActivation");
		}

		private void CloseRegistrationWindow(object obj)
		{
			// Always reports Registered to subscribers, whatever status was evaluated.
			CloseRegistrationWindowHandler.Invoke(this, RegistrationStatus.Registered);
		}

		#region IDisposable Support

		private bool disposedValue = false;

		protected virtual void Dispose(bool disposing)
		{
			// The flag makes any repeated disposal do nothing.
			if (!disposedValue)
			{
				if (disposing)
				{
					this.CloseRegistration();
				}
				disposedValue = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}
		~LicenseRegistrationViewModel()
		{
			Dispose();
		}

		#endregion
	}
}
