/*
 * Waiting-for-activation page with two actions, Change and Resend, each taking an object.
 */
namespace PrinoTia.ViewModel.Interfaces.Pages
{
    public interface IWaitingForActivationViewModel
    {
        void Change(object obj);
        void Resend(object obj);
    }
}
