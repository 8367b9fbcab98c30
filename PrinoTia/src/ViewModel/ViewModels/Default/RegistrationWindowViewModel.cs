/*
 * Turns a window close into the CloseRegistration mediator message, which RegistrationViewModel
 * handles by cancelling pending online calls and stopping activation polling.
 */
using AlbeLix.Helper;
using PrinoTia.ViewModel.Interfaces;
using PrinoTia.ViewModel.Mediator.Interfaces;

namespace PrinoTia.ViewModel.ViewModels.Default
{
    public class RegistrationWindowViewModel : IRegistrationWindowViewModel
    {
        private readonly IMediator _mediator;

        public RegistrationWindowViewModel(IMediator mediator)
        {
            Guard.ThrowIfNull(mediator, nameof(mediator));
            _mediator = mediator;
        }

        public void Close()
        {
            _mediator.NotifyColleagues("CloseRegistration");
        }
    }
}
