/*
 * Sends CloseRegistration on window close; in this variant DorvalorRegistrationViewModel also
 * reacts by registering the program offline if it is not registered yet.
 */
using AlbeLix.Helper;
using PrinoTia.ViewModel.Interfaces;
using PrinoTia.ViewModel.Mediator.Interfaces;

namespace PrinoTia.ViewModel.ViewModels.MelvaLio
{
    public class DorvalorRegistrationWindowViewModel : IRegistrationWindowViewModel
    {
        private readonly IMediator _mediator;

        public DorvalorRegistrationWindowViewModel(IMediator mediator)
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
