/*
 * String tokens used as IMediator keys throughout the registration flow. Each constant's value is
 * spelled exactly like its name, so senders and receivers must use these constants rather than
 * retyped strings.
 */
namespace PrinoTia.ViewModel.Mediator
{
    public static class RegistrationMediatorToken
    {
        public const string ShowPleaseWaitView = "ShowPleaseWaitView";

        /// <summary>
        /// Unlike most Show tokens this one has no View suffix, so use the constant rather than
        /// guessing the spelling.
        /// </summary>
        public const string ShowWaitingForActivation = "ShowWaitingForActivation";

        public const string ShowSuccessView = "ShowSuccessView";

        public const string RequestRegistration = "RequestRegistration";

        /// <summary>
        /// StartPollingForActivation and StopPollingForActivation are separate tokens, each needing
        /// its own registration.
        /// </summary>
        public const string StartPollingForActivation = "StartPollingForActivation";

        public const string StopPollingForActivation = "StopPollingForActivation";

        public const string RefreshUserInstance = "RefreshUserInstance";

        public const string RefreshRegistrationForm = "RefreshRegistrationForm";

        public const string ShowOnlineRegistrationView = "ShowOnlineRegistrationView";

        public const string ShowUnlockKeyView = "ShowUnlockKeyView";

        /// <summary>
        /// CloseOnlineRegistrationWindow and CloseRegistration are distinct strings, so they are
        /// separate tokens.
        /// </summary>
        public const string CloseOnlineRegistrationWindow = "CloseOnlineRegistrationWindow";

        /// <summary>
        /// Fatal and soft errors use separate tokens, ShowFatalErrorView and ShowSoftErrorView.
        /// </summary>
        public const string ShowFatalErrorView = "ShowFatalErrorView";

        public const string ShowSoftErrorView = "ShowSoftErrorView";

        public const string CloseRegistration = "CloseRegistration";
    }
}
