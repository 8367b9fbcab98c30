/*
 * Unlock key page. It holds the unlock code, terms acceptance and a flag enabling its command, and
 * can unlock, switch to online registration or open a URL.
 */
namespace PrinoTia.ViewModel.Interfaces.Pages
{
    public interface IUnlockKeyViewModel
    {
        void UnlockProgram(object obj);

        void ShowOnlineRegistrationView(object obj);

        void OpenUrl(object obj);

        bool IsUnlockCodeCommandEnabled { get; set; }

        string UnlockCode { get; set; }

        bool TermsAccepted { get; set; }
    }
}
