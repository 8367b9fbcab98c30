/*
 * Shows the details of a failed registration step. The constructor subscribes to the soft and
 * fatal error messages on the mediator. Each handler passes its payload to ProcessResponse, which
 * copies the status enum of a recognised response into ErrorCode as an int and logs it. The page
 * switch itself happens in RegistrationViewModel, which listens to the same two messages.
 * TryAgainCommand sends the user back to the online registration page through the mediator, and
 * OpenUrlCommand opens a link given as the command parameter.
 */
using AlbeLix.Commands;
using AlbeLix.Helper;
using AlbeLix.ViewModels;
using AbLog.Commons.Interfaces;
using PrinoTia.Model.Registration.Remote.Models;
using PrinoTia.ViewModel.Interfaces.Pages;
using PrinoTia.ViewModel.Mediator.Interfaces;
using System;
using System.Windows.Input;

namespace PrinoTia.ViewModel.ViewModels.Default.Pages
{
    public class ErrorViewModel : BaseViewModel, IErrorViewModel
    {
        private readonly IAbLog _log;

        private readonly IMediator _mediator;

        private string _contactUrl;

        public string ContactUrl
        {
            get => _contactUrl;
            set => SetProperty(ref _contactUrl, value);
        } 
        
        /// <summary>
        /// Stays -1 until a recognised response arrives; an unrecognised payload leaves the last
        /// value in place.
        /// </summary>
        private int _errorCode = -1;

        public int ErrorCode
        {
            get => _errorCode;
            set => SetProperty(ref _errorCode, value);
        }
        
        public ICommand TryAgainCommand { get; }
        public ICommand OpenUrlCommand { get; }

        public ErrorViewModel(IAbLog log, IMediator mediator, string contactUrl)
        {
            _mediator = mediator;
            _log = log;
            _contactUrl = contactUrl;
           
            _mediator.Register("ShowFatalErrorView", FatalErrorView);
            _mediator.Register("ShowSoftErrorView", SoftErrorView);
            TryAgainCommand = new RelayCommand(TryAgain);
            OpenUrlCommand = new RelayCommand(OpenUrl);
        }

        private void OpenUrl(object obj)
        {
            // The command parameter must be a non-blank string or the click is ignored; a failing
            // launch is logged, not rethrown, so the page stays usable.
            if(!(obj is string url) || string.IsNullOrWhiteSpace(url))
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

        private void TryAgain(object obj)
        {
            _mediator.NotifyColleagues("ShowOnlineRegistrationView");
        }

        private void SoftErrorView(object obj)
        {
            ProcessResponse(obj, 1);
        }

        private void FatalErrorView(object obj)
        {
            ProcessResponse(obj, 2);
        }

        /// <summary>
        /// The int only appears in the log line, so the soft path (1) and the fatal path (2) can be
        /// told apart. A payload of none of the three response types only logs a warning. That
        /// includes the fatal notifications sent without a response when a registration task
        /// faults.
        /// </summary>
        private void ProcessResponse(object obj, int viewIdentifier)
        {
            if (obj is SendActivationLinkResponse activationLinkResponse)
            {
                ErrorCode = (int)activationLinkResponse.ActivationLinkStatus;
                _log.Info($"Shown customer message (#{viewIdentifier}): {activationLinkResponse}");
            }
            else if (obj is LicenseResponse licenseResponse)
            {
                ErrorCode = (int)licenseResponse.LicenseStatus;
                _log.Info($"Shown customer message (#{viewIdentifier}): {licenseResponse}");
            }
            else if (obj is IsUserInNewsletterResponse newsletterResponse)
            {
                ErrorCode = (int)newsletterResponse.UserInNewsletterStatus;
                _log.Info($"Shown customer message (#{viewIdentifier}): {newsletterResponse}");
            }
            else
                _log.Warn($"Unknown response found. No error code found in {obj}");
        }
    }
}
