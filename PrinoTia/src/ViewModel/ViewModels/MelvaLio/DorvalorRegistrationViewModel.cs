/*
 * Variant of RegistrationViewModel that handles the CloseRegistration message by registering the
 * program offline, unless it is already registered, and then cancelling the base class's online
 * calls. It keeps its own copies of the dependencies because the base fields are private. Its
 * handler is added alongside the one the base constructor registered for the same message.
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
using PrinoTia.ViewModel.Mediator.Interfaces;
using PrinoTia.ViewModel.ViewModels.Default;
using System.Runtime.CompilerServices;
using System.Threading;

namespace PrinoTia.ViewModel.ViewModels.MelvaLio
{
    public class DorvalorRegistrationViewModel : RegistrationViewModel
    {
        private readonly IRegistrationManager _registrationManager;
        private readonly IAbLog _logger;
        private readonly IMediator _mediator;
        private readonly AppInformation _appInformation;

        private readonly CancellationTokenSource _cancellationTokenSource;
        private CancellationToken _cancellationToken;

        public DorvalorRegistrationViewModel(AppInformation appInformation, IAbLog logger, IMediator mediator, IRegistrationManager registration) : base(appInformation, logger, mediator, registration)
        {
            _appInformation = appInformation;
            _logger = logger;
            _mediator = mediator;
            _registrationManager = registration;

            _cancellationTokenSource = new CancellationTokenSource();
            _cancellationToken = _cancellationTokenSource.Token;

            mediator.Register("CloseRegistration", CloseRegistration);
        }

        private void CloseRegistration(object obj)
        {
            // base.CloseRegistration() is the public parameterless overload, which cancels the
            // token used by Register and GetRegistrationStatus; it does not send
            // StopPollingForActivation itself.
            if(!_registrationManager.GotRegisteredAlready(_appInformation))
                _registrationManager.RegisterProgramOffline(_appInformation);
            base.CloseRegistration();
        }
    }

}
