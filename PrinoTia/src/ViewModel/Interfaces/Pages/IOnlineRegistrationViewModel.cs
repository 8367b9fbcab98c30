/*
 * Online registration page. It holds the entered name, email and terms acceptance, a flag enabling
 * the request command, and commands to request registration and open a URL.
 */
using System.Windows.Input;

namespace PrinoTia.ViewModel.Interfaces.Pages
{
    public interface IOnlineRegistrationViewModel
    {
        string FirstName { get; set; }
        string LastName { get; set; }
        string Email { get; set; }
        bool IsRequestRegistrationCommandEnabled { get; set; }
        bool TermsAccepted { get; set; }

        void RequestRegistration(object obj);

        ICommand RequestRegistrationCommand { get; set; }

        ICommand OpenUrlCommand { get; set; }
    }
}
