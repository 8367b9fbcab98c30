/*
 * Adds no members, so its page can bind only to what the base class provides.
 */
using AlbeLix.ViewModels;
using PrinoTia.ViewModel.Interfaces.Pages;

namespace PrinoTia.ViewModel.ViewModels.Default.Pages
{
    public class InitializingRegistrationViewModel : BaseViewModel, IInitializingRegistrationViewModel
    {
    }
}
