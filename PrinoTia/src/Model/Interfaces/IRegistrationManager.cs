/*
 * Declares the top-level registration contract: online registration and activation links, offline
 * registration, license activation and validity checks, trial and license countdowns, and access
 * to the stored user. Every member except GetUser takes an AppInformation identifying the program.
 */
using AlbeLix.Models;
using PrinoTia.Model.Models;
using PrinoTia.Model.Registration.Enums;
using PrinoTia.Model.Registration.Remote.Models;
using PrinoTia.ViewModel.Enums;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace PrinoTia.Model.Interfaces
{
    public interface IRegistrationManager
    {
        /// <summary>
        /// user is optional and defaults to null; the result is one of the three RegistrationStatus
        /// values.
        /// </summary>
        Task<RegistrationStatus> RegisterProgramOnline(AppInformation appInformation, CultureInfo currentCultureInfo, CancellationToken cancellationToken, User user = null);
        bool NeedsRegistration( AppInformation appInformation );
        bool GotRegisteredAlready(AppInformation appInformation);
        Task<SendActivationLinkResponse> SendActivationLink(User user, AppInformation appInformation, CultureInfo cultureInfo, CancellationToken cancellationToken);
        Task<LicenseResponse> ActivateLicense(string license, AppInformation appInformation);
        Task<bool> IsLicenseValid(AppInformation appInformation);
        void RegisterProgramOffline(AppInformation appInformation);
        User GetUser();
        /// <summary>
        /// days is the trial length, 30 unless given.
        /// </summary>
        int GetDaysUntilTrialExpires(AppInformation _appInformation, int days = 30);
        int GetDaysUntilLicenseExpires(AppInformation _appInformation);
    }
}
