using PrinoTia.Model.Registration.Remote.Enums;

namespace PrinoTia.Model.Registration.Remote.Models
{
    /// <summary>
    /// Answer of the activation link request. UserEmail is the address as the server stored it, or
    /// null when the server returned none.
    /// </summary>
    public class SendActivationLinkResponse
    {
        public ActivationLinkStatus ActivationLinkStatus { get; private set; }

        public string UserEmail { get; private set; }

        public SendActivationLinkResponse(ActivationLinkStatus activationLinkStatus, string userEmail)
        {
            ActivationLinkStatus = activationLinkStatus;
            UserEmail = userEmail;
        }

        public override string ToString()
        {
            return "ActivationLinkStatus: " + ActivationLinkStatus + " UserEmail: " + UserEmail;
        }
    }
}
