namespace PrinoTia.ViewModel.Interfaces.Pages
{
    /// <summary>
    /// The page shown while the registration state is being decided.
    /// </summary>
    public interface IInitializingRegistrationViewModel
    {
    }
}
