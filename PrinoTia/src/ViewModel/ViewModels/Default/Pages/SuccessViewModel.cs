/*
 * Lets the user close the registration window after success: DoneCommand sends
 * CloseOnlineRegistrationWindow with Registered, which RegistrationViewModel turns into its
 * CloseRegistrationWindowHandler event.
 */
using AlbeLix.Commands;
using AlbeLix.ViewModels;
using PrinoTia.Model.Registration.Enums;
using PrinoTia.ViewModel.Interfaces.Pages;
using PrinoTia.ViewModel.Mediator.Interfaces;
using System.Windows.Input;

namespace PrinoTia.ViewModel.ViewModels.Default.Pages
{
    public class SuccessViewModel : BaseViewModel, ISuccessViewModel
    {
        private IMediator _mediator;

        public ICommand DoneCommand { get; set; }

        public SuccessViewModel(IMediator mediator)
        {
            _mediator = mediator;
            DoneCommand = new RelayCommand(Done);
        }

        private void Done(object obj)
        {
            _mediator.NotifyColleagues("CloseOnlineRegistrationWindow", RegistrationStatus.Registered);
        }
    }
}
