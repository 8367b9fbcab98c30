using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using AlbeLix.Helper;
using AlbeLix.Models;
using AbLog.Commons.Interfaces;
using PrinoTia.Model.Interfaces;
using PrinoTia.Model.Models;
using PrinoTia.Model.Providers.Interfaces;
using PrinoTia.Model.Registration.Enums;
using PrinoTia.Model.Registration.Local.Interfaces;
using PrinoTia.Model.Registration.Remote.Enums;
using PrinoTia.Model.Registration.Remote.Interfaces;
using PrinoTia.Model.Registration.Remote.Models;

namespace PrinoTia.Model.Registration
{
    /// <summary>
    /// Decides registration state from local records and remote newsletter and licence checks, and
    /// keeps the local records in step.
    /// </summary>
    public class RegistrationManager : IRegistrationManager
    {
        private readonly IEmailValidationProvider _emailValidationProvider;
        private readonly ITrialCalculationProvider _trialCalculationProvider;
        private readonly ILocalRegistrationService _localRegistrationService;
        private readonly IRemoteLicenseService _remoteLicenseService;
        private readonly IRemoteRegistrationService _remoteRegistrationService;
        private readonly IAbLog _logger;

        // If offline for more than 30 days, you lose your license
        private const int _licenseOfflineValidationMaxDays = 30;
        // 30 days to use the tool as trial before it refuses to run
        private const int _trialRuntimeMaxDays = 30;

        public RegistrationManager(
            IRemoteLicenseService remoteLicenseService,
            IRemoteRegistrationService remoteRegistrationService,
            ILocalRegistrationService localRegistrationService,
            IEmailValidationProvider emailValidationProvider,
            ITrialCalculationProvider trialCalculationProvider,
            IAbLog logger)
        {
            Guard.ThrowIfNull(remoteLicenseService, nameof(remoteLicenseService));
            Guard.ThrowIfNull(remoteRegistrationService, nameof(remoteRegistrationService));
            Guard.ThrowIfNull(localRegistrationService, nameof(localRegistrationService));
            Guard.ThrowIfNull(emailValidationProvider, nameof(emailValidationProvider));
            Guard.ThrowIfNull(trialCalculationProvider, nameof(trialCalculationProvider));

            // The logger is not guarded, so a null logger only fails once something is logged.
            _logger = logger;

            _remoteLicenseService = remoteLicenseService;
            _remoteRegistrationService = remoteRegistrationService;
            _localRegistrationService = localRegistrationService;
            _emailValidationProvider = emailValidationProvider;
            _trialCalculationProvider = trialCalculationProvider;
        }

        /// <summary>
        /// Registers the program online
        /// </summary>
        /// <param name="appInformation"></param>
        /// <param name="currentCultureInfo"></param>
        /// <returns></returns>
        public async Task<RegistrationStatus> RegisterProgramOnline(AppInformation appInformation, CultureInfo currentCultureInfo, CancellationToken cancellationToken, User user = null)
        {
            Guard.ValidateAppInformation(appInformation);
            Guard.ThrowIfNull(currentCultureInfo, nameof(currentCultureInfo));
            Guard.ThrowIfNull(cancellationToken, nameof(cancellationToken));

            // Get email, either from user parameter or local service
            string email;
            // A passed user with a non-blank email wins over the locally stored email.
            if (user is not null && !string.IsNullOrWhiteSpace(user.Email))
            {
                email = user.Email;
            }
            else
            {
                email = _localRegistrationService.GetLocalUserEmail();
            }

            // Apps without lite registration are activated locally and count as registered without
            // any remote call.
            if (!NeedsRegistration(appInformation))
            {
                // no registration needed, so activate current version
                ActivateProgram(appInformation);
                return RegistrationStatus.Registered;
            }

            // A stored activated registration with the same major version short-circuits the
            // remote checks.
            if (GotRegisteredAlready(appInformation))
            {
                return RegistrationStatus.Registered;
            }

            // An invalid email ends here, before the user is stored or the server is asked.
            if (!await IsEmailAddressValid(appInformation, email))
            {
                return RegistrationStatus.Unregistered;
            }

            StoreUserIfNeccessary(user);

            var isUserInNewsletterResult = await _remoteRegistrationService.IsUserInNewsletter(email, appInformation, currentCultureInfo, cancellationToken);
            switch (isUserInNewsletterResult.UserInNewsletterStatus)
            {
                case UserInNewsletterStatus.Ok:
                    // Subscriber confirmed, so the current version is stored as activated.
                    ActivateProgram(appInformation); // activate current version locally
                    return RegistrationStatus.Registered;

                default:
                    break;
            }

            // User is not in newsletter list or an unknown error occured, if any just trial activation left
            if (!_localRegistrationService.IsMajorVersionActivated(appInformation.AppId, appInformation.Version))
            {
                // verify web response whether this version was not activated in the meantime.
                var isUserInNewsletterResultActivation = await _remoteRegistrationService.IsUserInNewsletter(email, appInformation, currentCultureInfo, cancellationToken);
                // Only reached when the current major version is not activated locally; a second
                // remote check decides between versions, pending link or unregistered.
                switch (isUserInNewsletterResultActivation.UserInNewsletterStatus)
                {
                    case UserInNewsletterStatus.Ok:
                        // user got activated in the meantime. Check versions
                        return CheckExistingProgramRegistrations(appInformation);
                    case UserInNewsletterStatus.NotInNewsletter:
                        // check whether an activation link has been requested before
                        return CheckIfActivationSent(appInformation);
                    default:
                        // Any other remote answer, such as an error, is treated as a pending
                        // activation instead of a refusal.
                        return RegistrationStatus.WaitingForActivation;
                }
            }
            else
            {
                // User tried, activated current version and is not in newsletter list anymore, so put him as unregistered
                return RegistrationStatus.Unregistered;
            }
        }

        /// <summary>
        /// Returns whether this tool has to be registered
        /// </summary>
        /// <param name="appInformation"></param>
        /// <returns></returns>
        public bool NeedsRegistration(AppInformation appInformation)
        {
            Guard.ValidateAppInformation(appInformation);
            return appInformation.Features.LiteRegistration;
        }

        /// <summary>
        /// Returns whether has this version been registered (this instance)
        /// </summary>
        /// <param name="appInformation"></param>
        /// <returns></returns>
        public bool GotRegisteredAlready(AppInformation appInformation)
        {
            Guard.ValidateAppInformation(appInformation);
            var localProgramRegistration = _localRegistrationService.GetProgramRegistration(appInformation.AppId, appInformation.Version);
            // Only the integer part of the version is compared, so 2.0 and 2.7 count as the same
            // registered version.
            return localProgramRegistration != null &&
                   localProgramRegistration.IsActivated &&
                   Math.Floor(localProgramRegistration.ProgramInformation.Version) == Math.Floor(appInformation.Version);
        }

        /// <summary>
        /// Returns whether email address is valid
        /// </summary>
        /// <param name="appInformation">App information</param>
        /// <param name="email">The email.</param>
        /// <returns></returns>
        public async Task<bool> IsEmailAddressValid(AppInformation appInformation, string email)
        {
            // Licence-only apps skip client-side email validation and pass every address, blank
            // included.
            if (appInformation.Features.UseLicense && !appInformation.Features.LiteRegistration)
            {
                // direct access using license, dont validate on this client
                // the validation will occurr on the server
                return true;
            }

            return await _emailValidationProvider.IsEmailValid(email, false);
        }

        /// <summary>
        /// Sends an activation link to the provided user email. The activation link can be resend if needed.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="appInformation">The application information.</param>
        /// <param name="cultureInfo">The culture information.</param>
        /// <param name="cancellationToken">Token to cancel the operation</param>
        /// <returns></returns>
        public async Task<SendActivationLinkResponse> SendActivationLink(User user, AppInformation appInformation, CultureInfo cultureInfo, CancellationToken cancellationToken)
        {
            Guard.ThrowIfNull(user, nameof(user));
            Guard.ValidateAppInformation(appInformation);

            var response = await _remoteRegistrationService.SendActivationLink(user, appInformation, cultureInfo, cancellationToken);

            // A placeholder registration marked not activated is stored only if none exists yet,
            // so an existing activation is never overwritten here.
            if (response.ActivationLinkStatus == ActivationLinkStatus.Created)
            {
                // Link created, user roughly got registered. Initial ProgramRegistra will be created, will be overwritten when activated.
                if (_localRegistrationService.GetProgramRegistration(appInformation.AppId, appInformation.Version) == null)
                {
                    var registration = new ProgramRegistration(appInformation)
                    {
                        IsActivated = false
                    };
                    _localRegistrationService.AddProgramRegistration(registration);
                }
            }

            // The server's email replaces the user's own when one comes back, before the user is
            // stored locally.
            if (string.IsNullOrWhiteSpace(response.UserEmail) == false)
            {
                user.Email = response.UserEmail;
            }

            _localRegistrationService.SetLocalUser(user);
            return response;
        }

        /// <summary>
        /// Activates the license asynchronous.
        /// </summary>
        /// <param name="license">The license.</param>
        /// <param name="appInformation"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">license</exception>
        public async Task<LicenseResponse> ActivateLicense(string license, AppInformation appInformation)
        {
            Guard.ThrowIfNullOrWhitespace(license, nameof(license));
            Guard.ValidateAppInformation(appInformation);
            // A fresh 32-character hex key per activation; it is stored with the licence only when
            // the server reports it activated.
            var activationKey = Guid.NewGuid().ToString().Replace("-", "");
            var response = await _remoteLicenseService.ActivateLicense(license, activationKey, appInformation);
            if (response.LicenseStatus == LicenseStatus.Activated)
            {
                _localRegistrationService.AddLicenseInformation(appInformation.PromoTag, license, activationKey, response.RemainingRunTime);
            }
            return response;
        }

        /// <summary>
        /// Returns whether the license is valid
        /// </summary>
        /// <param name="appInformation">App information</param>
        /// <returns></returns>
        public async Task<bool> IsLicenseValid(AppInformation appInformation)
        {
            Guard.ValidateAppInformation(appInformation);
            var licenseInformation = _localRegistrationService.GetLicenseInformation(appInformation.PromoTag);

            if (licenseInformation == null)
            {
                return false;
            }

            var response = await _remoteLicenseService.CheckLicense(licenseInformation.License, licenseInformation.Activation, appInformation);

            // Only a confirmed activation refreshes the last online check; rejections fail at
            // once; server or token errors and unknown answers fall back to the offline grace
            // period.
            switch (response.LicenseStatus)
            {
                case LicenseStatus.Activated:
                    _localRegistrationService.UpdateRuntimeAndLastOnlineCheck(licenseInformation, response.RemainingRunTime);
                    return true;

                case LicenseStatus.NotAcceptable:
                case LicenseStatus.CampaignOrLicenseExpired:
                case LicenseStatus.CampaignInactiveOrTooManyActivations:
                    return false;

                case LicenseStatus.InvalidAccessToken:
                case LicenseStatus.ServerError:
                    _logger.Error($"License check returned {response.LicenseStatus}");
                    return IsLicenseValidOffline(appInformation);

                case LicenseStatus.Unknown:
                default:
                    _logger.Warn($"License check returned unexpected result: {response.LicenseStatus}");
                    return IsLicenseValidOffline(appInformation);
            }
        }

        /// <summary>
        /// Returns whether the license is valid in an offline scenario
        /// </summary>
        /// <returns></returns>
        private bool IsLicenseValidOffline(AppInformation appInformation)
        {
            var licenseInformation = _localRegistrationService.GetLicenseInformation(appInformation.PromoTag);

            if (licenseInformation == null)
            {
                return false;
            }

            // Measured in UTC; for example 30.5 days since the last check exceeds the 30-day limit
            // and the licence is lost, while exactly 30 days still passes.
            var daysSinceLastOnlineCheck = (DateTime.UtcNow - licenseInformation.LastOnlineCheck).TotalDays;

            if (daysSinceLastOnlineCheck > _licenseOfflineValidationMaxDays)
            {
                // last online check too far away, lost license
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the days until license valid.
        /// </summary>
        /// <param name="appInformation"></param>
        /// <returns></returns>
        public int GetDaysUntilLicenseExpires(AppInformation appInformation)
        {
            var licenseInformation = _localRegistrationService.GetLicenseInformation(appInformation.PromoTag);

            if (licenseInformation == null)
            {
                return 0;
            }

            // A licence without an end date is reported as int.MaxValue days.
            if (!licenseInformation.ValidUntil.HasValue)
            {
                return int.MaxValue;
            }

            var daysUntilLicenseExpires = (licenseInformation.ValidUntil.Value - DateTime.UtcNow).Days;
            return daysUntilLicenseExpires;
        }

        /// <summary>
        /// Gets the user.
        /// </summary>
        /// <returns></returns>
        public User GetUser()
        {
            return _localRegistrationService.GetLocalUser();
        }

        public void RegisterProgramOffline(AppInformation appInformation)
        {
            // Reuses the stored registration or creates one, and always marks it activated.
            var localProgramRegistration = _localRegistrationService.GetProgramRegistration(appInformation.AppId, appInformation.Version) ?? new ProgramRegistration(appInformation);
            localProgramRegistration.IsActivated = true;
            _localRegistrationService.AddProgramRegistration(localProgramRegistration);
        }

        /// <summary>
        /// Returns the days until trial expires.
        /// </summary>
        /// <param name="days">The days.</param>
        /// <param name="appInformation"></param>
        /// <returns></returns>
        public int GetDaysUntilTrialExpires(AppInformation appInformation, int days = _trialRuntimeMaxDays)
        {
            // The trial provider receives the stored registration, which may be null if none
            // exists.
            return _trialCalculationProvider.GetDaysUntilTrialExpires(_localRegistrationService.GetProgramRegistration(appInformation.AppId, appInformation.Version), days);
        }

        private void StoreUserIfNeccessary(User user)
        {
            if (user == null)
            {
                _logger.Info("Did not try to store user object, was null. Expected behaviour on first run.");
            }
            else
            {
                // Storage failures are logged and swallowed so registration continues without the
                // stored user.
                try
                {
                    _localRegistrationService.SetLocalUser(user);
                }
                catch (Exception exc)
                {
                    _logger.Error("Unknown error while storing user object.", exc);
                }
            }
        }

        /// <summary>
        /// Checks if activation request has been sent before
        /// </summary>
        /// <param name="appInformation">Information of the application</param>
        /// <returns></returns>
        private RegistrationStatus CheckIfActivationSent(AppInformation appInformation)
        {
            var programRegistration = _localRegistrationService.GetProgramRegistration(appInformation.AppId, appInformation.Version);

            // No record means nothing was requested; an unactivated record means a link was sent
            // and is still pending.
            if (programRegistration == null)
                return RegistrationStatus.Unregistered;
            else
                return programRegistration.IsActivated ? RegistrationStatus.Registered : RegistrationStatus.WaitingForActivation;
        }

        /// <summary>
        /// Laods ProgramRegistration with parameters and marks it activated
        /// </summary>
        /// <param name="appInformation">Information of the app</param>
        private void ActivateProgram(AppInformation appInformation)
        {
            var existingProgramRegistration = _localRegistrationService.GetProgramRegistration(appInformation.AppId, appInformation.Version);

            if (existingProgramRegistration != null)
            {
                existingProgramRegistration.IsActivated = true;
                _localRegistrationService.UpdateProgramRegistration(existingProgramRegistration);
            }
            else
            {
                // load current version as activated
                var loadProgramRegistration = new ProgramRegistration(appInformation)
                {
                    IsActivated = true
                };
                _localRegistrationService.AddProgramRegistration(loadProgramRegistration);
            }
        }

        /// <summary>
        /// Check the registered version of the program and set it to activated if it is affected
        /// </summary>
        /// <param name="appInformation">Information of the app</param>
        private RegistrationStatus CheckExistingProgramRegistrations(AppInformation appInformation)
        {
            var localProgramRegistration = _localRegistrationService.GetProgramRegistration(appInformation.AppId, appInformation.Version);

            if (localProgramRegistration != null)
            {
                // The record is marked activated and saved before the version check, so it stays
                // activated even when a different major version yields Unregistered.
                localProgramRegistration.IsActivated = true;
                _localRegistrationService.UpdateProgramRegistration(localProgramRegistration);

                var versionDifference = CompareAgainstVersion(localProgramRegistration, appInformation);

                switch (versionDifference)
                {
                    case VersionDifferenceEnums.DifferentMajorVersion:
                        return RegistrationStatus.Unregistered;
                    case VersionDifferenceEnums.DifferentMinorVersion:
                        return RegistrationStatus.Registered;
                    case VersionDifferenceEnums.None:
                        return RegistrationStatus.Registered;
                    default:
                        break;
                }
            }
            else
            {
                // create new program registration for first time trial
                var loadProgramRegistration = new ProgramRegistration(appInformation)
                {
                    IsActivated = false,
                };
                _localRegistrationService.AddProgramRegistration(loadProgramRegistration);
            }
            // nothing registered, but either a new trial version or minor version update
            return RegistrationStatus.Unregistered;
        }

        private VersionDifferenceEnums CompareAgainstVersion(ProgramRegistration currentProgramRegistration, AppInformation appInformation)
        {
            Guard.ThrowIfNull(appInformation, nameof(appInformation));
            if (currentProgramRegistration != null)
            {
                // Both versions are truncated first, so the difference is always a whole number;
                // for example 2.4 against 3.1 gives 1.
                var iVersionDifference = Math.Abs(
                    Math.Truncate(currentProgramRegistration.ProgramInformation.Version) -
                    Math.Truncate(appInformation.Version));

                // Because of the truncation this range never holds, so only None or
                // DifferentMajorVersion can result.
                if (iVersionDifference < 1 && iVersionDifference > 0)
                    return VersionDifferenceEnums.DifferentMinorVersion;
                else if (iVersionDifference >= 1)
                    return VersionDifferenceEnums.DifferentMajorVersion;
                else
                    return VersionDifferenceEnums.None;
            }
            else
                return VersionDifferenceEnums.DifferentMajorVersion;
        }
    }
}
