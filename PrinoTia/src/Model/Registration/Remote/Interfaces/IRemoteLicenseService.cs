/*
 * Server calls that activate or check a license. Both take the license, its activation value and
 * the program information, and return a LicenseResponse.
 */
using AlbeLix.Models;
using PrinoTia.Model.Registration.Remote.Models;
using System.Threading.Tasks;

namespace PrinoTia.Model.Registration.Remote.Interfaces
{
    public interface IRemoteLicenseService
    {
        Task<LicenseResponse> ActivateLicense(string license, string activation, AppInformation appInformation);
        Task<LicenseResponse> CheckLicense(string license, string activation, AppInformation appInformation);
    }
}
