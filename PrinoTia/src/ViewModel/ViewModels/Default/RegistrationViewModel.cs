/*
 * Picks the visible registration page by setting SelectedView to a page name, driven by mediator
 * messages registered in the constructor; it starts on the wait page. Register and
 * GetRegistrationStatus both call online registration with a shared cancellation token, and
 * Register also maps the returned status to a page. Closing through the message cancels that token
 * and stops activation polling, while disposing only cancels the token. The window close itself
 * reaches the host through CloseRegistrationWindowHandler.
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
using PrinoTia.ViewModel.Interfaces;
using PrinoTia.ViewModel.Mediator.Interfaces;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace PrinoTia.ViewModel.ViewModels.Default
{
    public class RegistrationViewModel : BaseViewModel, IDisposable, IRegistrationViewModel
    {
        private string _selectedView;
        private IAbLog _logger;
        private IRegistrationManager _registrationManager;
        private AppInformation _appInformation;
        private IMediator _mediator;

        private CancellationToken _cancellationToken;
        private CancellationTokenSource _cancellationTokenSource;

        public string SelectedView
        {
            get { return _selectedView; }
            set { SetProperty(ref _selectedView, value); }
        }

        /// <summary>
        /// Starts with an empty handler, so raising the event needs no null check.
        /// </summary>
        public event EventHandler<RegistrationStatus> CloseRegistrationWindowHandler = (a, b) => { };

        public RegistrationViewModel(AppInformation appInformation, IAbLog logger, IMediator mediator, IRegistrationManager registration)
        {
            Guard.ThrowIfNull(logger, nameof(logger));
            Guard.ThrowIfNull(registration, nameof(registration));
            Guard.ThrowIfNull(appInformation, nameof(appInformation));

            _logger = logger;
            _registrationManager = registration;
            _appInformation = appInformation;
            _mediator = mediator;

            _cancellationTokenSource = new CancellationTokenSource();
            _cancellationToken = _cancellationTokenSource.Token;

            _mediator.Register("ShowPleaseWaitView", ShowPleaseWaitView);
            _mediator.Register("ShowWaitingForActivation", ShowWaitingForActivationView);
            _mediator.Register("ShowOnlineRegistrationView", ShowOnlineRegistrationView);
            _mediator.Register("ShowSuccessView", ShowSuccessView);
            _mediator.Register("ShowUnlockKeyView", ShowUnlockKeyView);
            _mediator.Register("ShowFatalErrorView", ShowFatalError);
            _mediator.Register("ShowSoftErrorView", ShowSoftError);
            _mediator.Register("CloseOnlineRegistrationWindow", CloseRegistrationWindow);
            _mediator.Register("CloseRegistration", CloseRegistration);
            // The wait page stays until a caller picks a page from the registration status.
            ShowPleaseWaitView(null);
        }

        

        private void CloseRegistration(object obj)
        {
            // Cancels pending online registration calls that use this token before asking the
            // poller to stop.
            _cancellationTokenSource.Cancel();
            _mediator.NotifyColleagues("StopPollingForActivation");

        }

        private void CloseRegistrationWindow(object obj)
        {
            // The message payload is ignored; the event always reports Registered.
            CloseRegistrationWindowHandler(this, RegistrationStatus.Registered);
        }

        public virtual async Task<RegistrationStatus> Register(CultureInfo cultureInfo)
        {
            Guard.ThrowIfNull(cultureInfo, nameof(cultureInfo));

            // Awaited before any page change, so the wait page stays visible while the call runs.
            var status = await _registrationManager.RegisterProgramOnline(_appInformation, cultureInfo, _cancellationToken);

            SetViewBasedOnRegistrationStatus(status);

            return status;
        }

        public virtual void CloseRegistration()
        {
            _cancellationTokenSource?.Cancel();
        }

        public void SetViewBasedOnRegistrationStatus(RegistrationStatus status)
        {
            // WaitingForActivation publishes the current user and starts polling before it shows
            // the waiting page; Unregistered and any unlisted status both land on the online
            // registration form.
            switch (status)
            {
                case RegistrationStatus.Registered:
                    ShowSuccessView(null);
                    break;
                case RegistrationStatus.WaitingForActivation:
                    _mediator.NotifyColleagues("RefreshUserInstance", _registrationManager.GetUser());
                    _mediator.NotifyColleagues("StartPollingForActivation");
                    ShowWaitingForActivationView(null);
                    break;
                case RegistrationStatus.Unregistered:
                    ShowOnlineRegistrationView(null);
                    break;
                default:
                    ShowOnlineRegistrationView(null);
                    break;
            }
        }

        /// <summary>
        /// Makes the same manager call as Register but leaves SelectedView unchanged, so the caller
        /// decides what to show.
        /// </summary>
        public virtual async Task<RegistrationStatus> GetRegistrationStatus(CultureInfo cultureInfo)
        {
            return await _registrationManager.RegisterProgramOnline(_appInformation, cultureInfo,
                _cancellationToken);
        }

        public void ShowSoftError(object obj)
        {
            // Soft and fatal errors share one page; ErrorViewModel listens to the same messages
            // and fills in the error code.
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
            SelectedView = "UnlockKeyView";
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

        private bool disposedValue = false;

        // This code added to correctly implement the disposable pattern.
        protected virtual void Dispose(bool disposing)
        {
            // disposedValue turns repeated calls into no-ops. Only the disposing path cancels the
            // token, and it does not send StopPollingForActivation.
            if (!disposedValue)
            {
                if (disposing)
                {
                    CloseRegistration();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }


        ~RegistrationViewModel() => Dispose();
    }
}
