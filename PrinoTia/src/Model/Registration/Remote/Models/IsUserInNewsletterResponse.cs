using PrinoTia.Model.Registration.Remote.Enums;

namespace PrinoTia.Model.Registration.Remote.Models
{
    /// <summary>
    /// Answer of the newsletter check; Ok means the address has confirmed its subscription.
    /// </summary>
    public class IsUserInNewsletterResponse
    {
        public UserInNewsletterStatus UserInNewsletterStatus { get; private set; }

        public IsUserInNewsletterResponse(UserInNewsletterStatus userInNewsletterStatus)
        {
            UserInNewsletterStatus = userInNewsletterStatus;
        }

        public override string ToString()
        {
            return "UserInNewsletterStatus: " + UserInNewsletterStatus;
        }
    }
}
