namespace PrinoTia.ViewModel.Interfaces.Pages
{
    /// <summary>
    /// The success page closes the registration window when the user is done.
    /// </summary>
    public interface ISuccessViewModel
    {
    }
}
