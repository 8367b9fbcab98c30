/*
 * Reads and writes locally stored registration and license data. Write is overloaded, and the
 * argument's type picks which kind is stored.
 */
using PrinoTia.Model.Registration.Local.Models;

namespace PrinoTia.Model.Registration.Local.Interfaces
{
    public interface ILocalRegistrationEndpoint
    {
        LocalRegistrationData ReadRegistrationData();
        void Write(LocalRegistrationData data);
        LocalLicenseData ReadLicenseData();
        void Write(LocalLicenseData data);
    }
}
