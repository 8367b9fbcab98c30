/*
 * Implements the registration view model with fixed answers and empty members. The selected view
 * always reads as the online registration view and ignores writes, Register completes with
 * Registered, and the show and close methods do nothing.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using PrinoTia.Model.Registration.Enums;
using PrinoTia.ViewModel.Interfaces;

namespace PrinoTia.ViewModel.DesignTime
{
    public class DesignTimeRegistrationViewModel : IRegistrationViewModel
    {
        /// <summary>
        /// Starting with a no-op handler means raising the event never meets a null delegate.
        /// </summary>
        public event EventHandler<RegistrationStatus> CloseRegistrationWindowHandler =
            (a, b) => { };

        public string SelectedView
        {
            get => "OnlineRegistrationView";
            set { }
        }

        public void CloseRegistration()
        {
        }

        /// <summary>
        /// Only Register yields a status; this member throws instead.
        /// </summary>
        public Task<RegistrationStatus> GetRegistrationStatus(CultureInfo cultureInfo)
        {
            throw new NotImplementedException();
        }

        public async Task<RegistrationStatus> Register(CultureInfo cultureInfo)
        {
            // The source is completed before the await, so the returned task finishes at once with
            // Registered.
            var result = new TaskCompletionSource<RegistrationStatus>();
            result.SetResult(RegistrationStatus.Registered);

            return await result.Task;
        }

        public void SetViewBasedOnRegistrationStatus(RegistrationStatus status)
        {
        }

        public void ShowFatalError(object obj)
        {
        }

        public void ShowOnlineRegistrationView(object obj)
        {
        }

        public void ShowPleaseWaitView(object obj)
        {
        }

        public void ShowSoftError(object obj)
        {
        }

        public void ShowSuccessView(object obj)
        {
        }

        public void ShowUnlockKeyView(object obj)
        {
        }

        public void ShowWaitingForActivation(object obj)
        {
        }

        public void ShowWaitingForActivationView(object obj)
        {
        }
    }
}
