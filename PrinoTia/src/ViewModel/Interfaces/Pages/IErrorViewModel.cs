/*
 * Error page view model holding a settable integer error code.
 */
namespace PrinoTia.ViewModel.Interfaces.Pages
{
    public interface IErrorViewModel
    {
        int ErrorCode { get; set; }
    }
}
