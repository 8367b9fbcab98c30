/*
 * Server calls for online registration: asking whether an email is already in the newsletter, and
 * sending an activation link to a user. Both are asynchronous and cancellable, and both pass the
 * program information and a culture.
 */
using AlbeLix.Models;
using PrinoTia.Model.Models;
using PrinoTia.Model.Registration.Remote.Models;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace PrinoTia.Model.Registration.Remote.Interfaces
{
    public interface IRemoteRegistrationService
    {
        Task<IsUserInNewsletterResponse> IsUserInNewsletter(string eMail, AppInformation appInformation, CultureInfo cultureInfo, CancellationToken cancellationToken);
        Task<SendActivationLinkResponse> SendActivationLink(User user, AppInformation appInformation, CultureInfo cultureInfo, CancellationToken cancellationToken);
    }
}
