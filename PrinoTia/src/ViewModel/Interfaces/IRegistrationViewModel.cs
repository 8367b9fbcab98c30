/*
 * View model contract for the registration window. It tracks the selected view, runs registration
 * or a status check for a given culture, and switches among the page views. It raises an event
 * carrying a RegistrationStatus when the window should close.
 */
using PrinoTia.Model.Registration.Enums;
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace PrinoTia.ViewModel.Interfaces
{
    public interface IRegistrationViewModel
    {
        string SelectedView { get; set; }

        event EventHandler<RegistrationStatus> CloseRegistrationWindowHandler;

        Task<RegistrationStatus> Register(CultureInfo cultureInfo);
        void CloseRegistration();
        Task<RegistrationStatus> GetRegistrationStatus(CultureInfo cultureInfo);
        void SetViewBasedOnRegistrationStatus(RegistrationStatus status);
        /// <summary>
        /// These Show methods take an object, the same shape as the Action&lt;object&gt; callbacks
        /// IMediator.Register accepts.
        /// </summary>
        void ShowSoftError(object obj);
        void ShowFatalError(object obj);
        void ShowSuccessView(object obj);
        void ShowUnlockKeyView(object obj);
        void ShowPleaseWaitView(object obj);
        void ShowOnlineRegistrationView(object obj);
        void ShowWaitingForActivationView(object obj);
    }
}
