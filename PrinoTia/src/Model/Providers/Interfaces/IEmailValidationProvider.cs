/*
 * Checks an email address asynchronously; fastCheck defaults to false.
 */
using System.Threading.Tasks;

namespace PrinoTia.Model.Providers.Interfaces
{
    public interface IEmailValidationProvider
    {
        Task<bool> IsEmailValid(string email, bool fastCheck = false);
    }
}
