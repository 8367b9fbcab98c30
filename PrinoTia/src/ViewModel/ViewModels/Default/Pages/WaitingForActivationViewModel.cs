/*
 * Drives the page shown while a registration email waits for confirmation. After mediator messages
 * hand it the user and start it, it polls the remote registration service every three seconds.
 * Polling stops when the user is found in the newsletter, when it is cancelled, or when a call
 * fails, and the page then asks the registration window to switch pages. The user can also resend
 * the activation link. Each click disables the button for a lockout that grows by five seconds per
 * click, and the remaining seconds count down on the UI dispatcher. Polling and resending share
 * the user, app information and culture, so RefreshUserInstance must arrive before
 * StartPollingForActivation.
 */
using AlbeLix.Commands;
using AlbeLix.Helper;
using AlbeLix.Models;
using AlbeLix.ViewModels;
using AbLog.Commons.Interfaces;
using PrinoTia.Model.Interfaces;
using PrinoTia.Model.Models;
using PrinoTia.Model.Registration.Remote.Enums;
using PrinoTia.Model.Registration.Remote.Interfaces;
using PrinoTia.Model.Registration.Remote.Models;
using PrinoTia.ViewModel.Interfaces.Pages;
using PrinoTia.ViewModel.Mediator.Interfaces;
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Timers;
using PrinoTia.ViewModel.Enums;
using Timer = System.Timers.Timer;

namespace PrinoTia.ViewModel.ViewModels.Default.Pages
{
	public class WaitingForActivationViewModel : BaseViewModel, IWaitingForActivationViewModel
	{
		/// <summary>
		/// Milliseconds waited between two status checks while polling.
		/// </summary>
		private const int POLLING_INTERVALL = 3000;
		/// <summary>
		/// Seconds of resend lockout per click: the Nth click locks the button for N times this
		/// value.
		/// </summary>
		private const int RESEND_TARPIT_MULTIPLICANT = 5;
		private readonly IAbLog _log;
		private readonly IMediator _mediator;
		private readonly IRegistrationManager _registrationManager;
		private readonly Timer _timer;
		private AppInformation _appInformation;
		private CultureInfo _cultureInfo;
		
		/// <summary>
		/// Token of the source created by the latest StartPolling; Resend also passes it to the
		/// activation link request.
		/// </summary>
		private CancellationToken _cancellationToken;
		private CancellationTokenSource _cancellationTokenSource;
		private User _user;
		/// <summary>
		/// Stays None unless Change sets it, and is read only after polling was cancelled.
		/// </summary>
		private ActivationCancelledReason _activationCancelledReason;
		private IRemoteRegistrationService _remoteRegistrationService;

		private bool _canResend;
		/// <summary>
		/// Only ever incremented, so each later resend click gets a longer lockout than the one
		/// before.
		/// </summary>
		private int _resendClickCounter;
		private int _countDownTimer;
		private string _contactUrl;

		public bool CanResend
		{
			get { return _canResend; }
			set
			{
				_canResend = value;
				InvokePropertyChanged(nameof(CanResend));
			}
		}

		public int CountDownTimer
		{
			get { return _countDownTimer; }
			set
			{
				_countDownTimer = value;
				InvokePropertyChanged(nameof(CountDownTimer));
			}
		}

		public string UserEmail
		{
			// Reads as an empty string until a user has been handed over.
			get { return _user != null ? _user.Email : string.Empty; }
			set
			{
				// Without a user the new value is dropped and no change is raised.
				if (_user != null)
				{
					_user.Email = value;
					InvokePropertyChanged(nameof(UserEmail));
				}
			}
		}

		public string ContactUrl
		{
			get { return _contactUrl; }
			set { SetProperty(ref _contactUrl, value); }
		}

		public ICommand? ChangeCommand { get; set; }
		public ICommand? ResendCommand { get; set; }
		public ICommand? OpenUrlCommand { get; set; }


		public WaitingForActivationViewModel(
			IAbLog log,
			IMediator mediator,
			IRegistrationManager registrationManager,
			IRemoteRegistrationService remoteRegistrationService,
			string contactUrl,
			AppInformation appInformation,
			CultureInfo cultureInfo)
		{

			_log = log;
			_mediator = mediator;
			_contactUrl = contactUrl;
			_registrationManager = registrationManager;
			_appInformation = appInformation;
			_cultureInfo = cultureInfo;
			_activationCancelledReason = ActivationCancelledReason.None;
			_remoteRegistrationService = remoteRegistrationService;

			// The registration window and the online registration form send these message names.
			_mediator.Register("RefreshUserInstance", RefreshUserInstance);
			_mediator.Register("StartPollingForActivation", StartPollingHandler);
			_mediator.Register("StopPollingForActivation", StopPollingHandler);

			CanResend = true;

			// The lockout timer fires once per Start because AutoReset is off; Resend replaces
			// this initial 10 second interval before every start.
			_timer = new Timer(10_000) { AutoReset = false };
			_timer.Elapsed += ReactivateResendButton;

			ChangeCommand = new RelayCommand(Change);
			ResendCommand = new RelayCommand(Resend);
			OpenUrlCommand = new RelayCommand(OpenUrl);
		}

		private void OpenUrl(object obj)
		{
			// Only a non-blank string parameter is opened; launch failures are logged, not
			// rethrown.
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

		private void RefreshUserInstance(object obj)
		{
			// A payload that is not a User clears the stored user without raising a change.
			_user = obj as User;
			if (_user != null)
			{
				InvokePropertyChanged(nameof(UserEmail));
			}
		}

		private void StopPollingHandler(object obj)
		{
			StopPolling(null);
		}

		private void StartPollingHandler(object obj)
		{
			// Polling runs unawaited. StartPolling handles call failures itself, so this
			// continuation only logs a fault that escapes it.
			StartPolling().ContinueWith(result => { _log?.Error(result.Exception); },
				TaskContinuationOptions.OnlyOnFaulted);
		}

		private void StopPolling(object obj)
		{
			_cancellationTokenSource?.Cancel();
			// Disposing the lockout timer stops it, so a pending lockout no longer re-enables
			// resend.
			_timer.Dispose();
		}

		private async Task StartPolling()
		{
			// Each start creates a fresh source, so Change and StopPolling cancel only the latest
			// run.
			_cancellationTokenSource = new CancellationTokenSource();
			_cancellationToken = _cancellationTokenSource.Token;

			IsUserInNewsletterResponse newsletterResponse;
			do
			{
				try
				{
					// Reads _user.Email, so a user must have been handed over before polling
					// starts.
					newsletterResponse = await _remoteRegistrationService.IsUserInNewsletter(_user.Email, _appInformation, _cultureInfo, _cancellationToken);
					try
					{
						// A cancellation during this wait is logged and swallowed. The loop
						// condition then sees the cancelled token and the loop ends normally.
						await Task.Delay(POLLING_INTERVALL, _cancellationToken);
					}
					catch (TaskCanceledException taskEx)
					{
						_log.Info("Task got cancelled by user.", taskEx);
					}
				}
				catch (Exception ex)
				{
					// Any other failure ends polling on the soft error page without checking
					// whether cancellation was requested.
					_log.Error("Error while checking RegistrationStatus", ex);
					_mediator.NotifyColleagues("ShowSoftErrorView");
					return;
				}
			} while (newsletterResponse.UserInNewsletterStatus == UserInNewsletterStatus.NotInNewsletter && !_cancellationToken.IsCancellationRequested);

			// Cancellation wins over the last response. If Ok arrived in the same pass in which
			// Change cancelled, the user still goes back to the registration form.
			if (_cancellationTokenSource.IsCancellationRequested)
			{
				// Every reason, including any not listed, leads to the online registration page.
				switch (_activationCancelledReason)
				{
					case ActivationCancelledReason.None:
						_mediator.NotifyColleagues("ShowOnlineRegistrationView");
						break;
					case ActivationCancelledReason.ChangeEmailAddress:
						_mediator.NotifyColleagues("ShowOnlineRegistrationView");
						break;
					case ActivationCancelledReason.ResendEmail:
						_mediator.NotifyColleagues("ShowOnlineRegistrationView");
						break;
					case ActivationCancelledReason.Error:
						_mediator.NotifyColleagues("ShowOnlineRegistrationView");
						break;
					default:
						_mediator.NotifyColleagues("ShowOnlineRegistrationView");
						break;
				}

				return;
			}

			// Reached only with a status other than NotInNewsletter. Error statuses forward the
			// response to the soft error page, and a status not listed sends no message.
			switch (newsletterResponse.UserInNewsletterStatus)
			{
				case UserInNewsletterStatus.InvalidAccessToken:
				case UserInNewsletterStatus.InvalidInformation:
				case UserInNewsletterStatus.TooManyRequests:
				case UserInNewsletterStatus.ServerError:
				case UserInNewsletterStatus.Unknown:
				{
					_mediator.NotifyColleagues("ShowSoftErrorView", newsletterResponse);
					break;
				}
				case UserInNewsletterStatus.Ok:
				{
					_mediator.NotifyColleagues("ShowSuccessView");

					break;
				}
			}
		}

		public void Change(object obj)
		{
			_activationCancelledReason = ActivationCancelledReason.ChangeEmailAddress;
			// Needs polling to have started, since the token source is created in StartPolling;
			// the polling loop then returns the user to the registration form.
			_cancellationTokenSource.Cancel();
		}

		public void Resend(object obj)
		{
			_resendClickCounter += 1;
			CanResend = false;
			// The send is started without awaiting it, so the lockout and countdown begin at once.
			_registrationManager.SendActivationLink(_user, _appInformation, _cultureInfo, _cancellationToken);
			
			// Lockout in milliseconds: the first click gives 1 × 5 × 1000 = 5000, the third gives
			// 15000.
			_timer.Interval = _resendClickCounter * RESEND_TARPIT_MULTIPLICANT * 1000;
			_timer.Start();

			DispatcherTimer cdTimer = null;
			TimeSpan cdTime = TimeSpan.FromSeconds(_resendClickCounter * RESEND_TARPIT_MULTIPLICANT);

			// Ticks once per second on the application dispatcher, so CountDownTimer changes on
			// the UI thread; each click creates its own countdown timer.
			cdTimer = new DispatcherTimer(new TimeSpan(0, 0, 1), DispatcherPriority.Normal, (a, b) =>
			{
				cdTime = cdTime.Add(TimeSpan.FromSeconds(-1));

				// Shows the seconds part of the remaining time. Starting from 5 seconds it shows
				// 4, 3, 2, 1, 0 and stops at zero.
				CountDownTimer = cdTime.Seconds;

				if (cdTime == TimeSpan.Zero || CountDownTimer == 0)
					cdTimer.Stop();


			}, Application.Current.Dispatcher);

			cdTimer.Start();
		}

		private void ReactivateResendButton(object sender, ElapsedEventArgs e)
		{
			// Runs on a thread pool thread when the lockout timer elapses.
			CanResend = true;
		}
	}
}
