/*
 * Static entry point for the application, whose members rely on state that Compose sets, so
 * Compose must run first. Compose stores the app information, culture and edition, and wires the
 * local and remote registration and licence services into one RegistrationManager. It also
 * publishes the edition's view models in PrinoTiaVMContainer, where the windows pick them up.
 * StartRegistration runs registration through the stored view model and shows a modal window
 * unless already registered, and the query methods read from the same manager.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using AbLanguage.Interface;
using AbLog.Commons.Interfaces;
using AlbeLix.Helper;
using AlbeLix.Models;
using PrinoTia.Model.Enums;
using PrinoTia.Model.Interfaces;
using PrinoTia.Model.Providers;
using PrinoTia.Model.Registration;
using PrinoTia.Model.Registration.Enums;
using PrinoTia.Model.Registration.Local;
using PrinoTia.Model.Registration.Remote;
using PrinoTia.View.Factories;
using PrinoTia.ViewModel.Factories;
using PrinoTia.ViewModel.Interfaces;
using PrinoTia.ViewModel.Interfaces.Pages;
using PrinoTia.ViewModel.Mediator;
using PrinoTia.ViewModel.ViewModels.Default.Pages;

namespace PrinoTia
{
    /// <summary>
    /// What the application calls: builds the registration of one edition, shows its window and
    /// answers the user, trial and licence questions from the stored data.
    /// </summary>
    public static class PrinoTiaFacade
    {
        /// <summary>
        /// These host and token fields are read only when Compose builds the endpoints, so a change
        /// takes effect at the next Compose.
        /// </summary>
        public static string RegistrationToken = "<REGISTRATION_TOKEN>";

        public static string RemoteRegistrationHost = "https://registration.example/v1";

        public static string LicenseToken = "<LICENSE_TOKEN>";

        public static string RemoteLicenseHost = "https://licenses.example/v1";

        public static string ContactUrl = "https://support.example/contact";

        /// <summary>
        /// These fields are set by Compose and read by the other members; a call made before
        /// Compose dereferences null.
        /// </summary>
        private static AppInformation _appInformation;
        private static CultureInfo _cultureInfo;
        private static PrinoTiaTypeEnum _registrationType;
        private static IRegistrationManager _registrationManager;
        private static IRegistrationViewModel _registrationViewModel;

        /// <summary>
        /// Builds the services over the company's local data folder and publishes the view models of
        /// the edition; an earlier composition is replaced.
        /// </summary>
        public static void Compose(AppInformation appInformation, CultureInfo cultureInfo, IAbLog log, PrinoTiaTypeEnum registrationType, ILanguage language)
        {
            _appInformation = appInformation;
            _cultureInfo = cultureInfo;
            _registrationType = registrationType;

            // One time provider is shared by the local registration store and the trial
            // calculation, so both read time from the same source.
            var registrationTimeProvider = new RegistrationTimeProvider();
            var localRegistrationService = new LocalRegistrationService(
                new LocalRegistrationEndpoint(ApplicationPathHelper.GetCompanyLocalAppDataPath(appInformation.CompanyName)),
                registrationTimeProvider);
            var remoteRegistrationService = new RemoteRegistrationService(new RemoteRegistrationEndpoint(RemoteRegistrationHost, RegistrationToken), log);
            var remoteLicenseService = new RemoteLicenseService(new RemoteLicenseEndpoint(RemoteLicenseHost, LicenseToken), log);
            var emailValidationProvider = new EmailValidationProvider(log);

            _registrationManager = new RegistrationManager(remoteLicenseService, remoteRegistrationService, localRegistrationService,
                emailValidationProvider, new TrialCalculationProvider(registrationTimeProvider), log);

            // Removing first makes each handler registered with RegisterForChanges see Removed for
            // the earlier view model before Added for the new one. On the first Compose nothing is
            // present, so no event is raised.
            RemoveViewModels();

            // One mediator is passed to every page and window view model built below, so they
            // share it.
            var mediator = new Mediator();
            _registrationViewModel = RegistrationViewModelFactory.GetNewRegistrationViewModel(registrationType, appInformation, log, mediator, _registrationManager);

            PrinoTiaVMContainer.Add(_registrationViewModel);
            PrinoTiaVMContainer.Add(RegistrationWindowFactory.GetNewRegistrationWindowViewModel(registrationType, mediator));
            PrinoTiaVMContainer.Add(RegistrationViewModelFactory.GetNewOnlineRegistrationViewModel(registrationType, _registrationManager,
                emailValidationProvider, mediator, log, appInformation, cultureInfo, language));
            // The explicit type arguments make the container key the interface that Get is asked
            // for, not the concrete class.
            PrinoTiaVMContainer.Add<IErrorViewModel>(new ErrorViewModel(log, mediator, ContactUrl));
            PrinoTiaVMContainer.Add<ISuccessViewModel>(new SuccessViewModel(mediator));
            PrinoTiaVMContainer.Add<IUnlockKeyViewModel>(new UnlockKeyViewModel(new UnlockKeyValidationProvider(), mediator, log,
                _registrationManager, appInformation, cultureInfo, language, ContactUrl));
            PrinoTiaVMContainer.Add<IWaitingForActivationViewModel>(new WaitingForActivationViewModel(log, mediator, _registrationManager,
                remoteRegistrationService, ContactUrl, appInformation, cultureInfo));
        }

        /// <summary>
        /// Registers the program, showing the registration window as a dialog unless it is registered
        /// already; the answer is the status once the window is closed.
        /// </summary>
        public static async Task<RegistrationStatus> StartRegistration()
        {
            // Register runs first; when it already yields Registered, no window is created.
            var status = await _registrationViewModel.Register(_cultureInfo);
            if (status == RegistrationStatus.Registered)
            {
                return status;
            }

            // A new window is built on each call, and its constructor takes its DataContext from
            // the container that Compose filled.
            var window = RegistrationWindowFactory.GetNewRegistrationWindowInstance(_registrationType);
            window.Title = _appInformation.Title;

            // The view model can end the dialog by raising this event. ShowDialog blocks until the
            // window closes either way, and the handler is removed afterwards so a later raise
            // does not close this window again.
            EventHandler<RegistrationStatus> closeWindow = (sender, registrationStatus) => window.Close();
            _registrationViewModel.CloseRegistrationWindowHandler += closeWindow;
            window.ShowDialog();
            _registrationViewModel.CloseRegistrationWindowHandler -= closeWindow;

            // The status is read again after the dialog, since the window may have been closed by
            // the user rather than by the view model.
            return await _registrationViewModel.GetRegistrationStatus(_cultureInfo);
        }

        /// <summary>
        /// True when the program may run: it is registered.
        /// </summary>
        public static async Task<bool> StartRegistrationBoolean()
        {
            // Every status except Registered gives false.
            return await StartRegistration() == RegistrationStatus.Registered;
        }

        public static string GetUserEmail()
        {
            // With no stored user, both getters return null.
            return _registrationManager.GetUser()?.Email;
        }

        public static string GetUserId()
        {
            return _registrationManager.GetUser()?.AbUserId;
        }

        public static int TrialDaysLeft(int maxDays)
        {
            return _registrationManager.GetDaysUntilTrialExpires(_appInformation, maxDays);
        }

        /// <summary>
        /// int.MaxValue when the licence has no end date, 0 without a licence.
        /// </summary>
        public static int GetDaysUntilLicenseExpires()
        {
            return _registrationManager.GetDaysUntilLicenseExpires(_appInformation);
        }

        /// <summary>
        /// Removes the same seven interfaces that Compose adds; Remove notifies only when a view
        /// model was present.
        /// </summary>
        private static void RemoveViewModels()
        {
            PrinoTiaVMContainer.Remove<IRegistrationViewModel>();
            PrinoTiaVMContainer.Remove<IRegistrationWindowViewModel>();
            PrinoTiaVMContainer.Remove<IOnlineRegistrationViewModel>();
            PrinoTiaVMContainer.Remove<IErrorViewModel>();
            PrinoTiaVMContainer.Remove<ISuccessViewModel>();
            PrinoTiaVMContainer.Remove<IUnlockKeyViewModel>();
            PrinoTiaVMContainer.Remove<IWaitingForActivationViewModel>();
        }
    }
}
