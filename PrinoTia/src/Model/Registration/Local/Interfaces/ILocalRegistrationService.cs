/*
 * Manages locally stored registration state. This covers per-program registrations looked up by
 * app id and version number, and the local user and email. It also covers license records looked
 * up by promo tag, with remaining run time and last online check.
 */
using PrinoTia.Model.Models;
using System;

namespace PrinoTia.Model.Registration.Local.Interfaces
{
    public interface ILocalRegistrationService
    {
        ProgramRegistration GetProgramRegistration(int appId, double versionNumber);
        bool HasLocalUserEmail();
        string GetLocalUserEmail();
        /// <summary>
        /// Takes the same app id and version pair as GetProgramRegistration.
        /// </summary>
        bool IsMajorVersionActivated(int AppId, double versionNumber);
        void AddProgramRegistration(ProgramRegistration registration);
        void UpdateProgramRegistration(ProgramRegistration registration);
        User GetLocalUser();
        void SetLocalUser(User user);
        void AddLicenseInformation( string promoTag, string license, string activation, TimeSpan remainingRunTime);
        LicenseInformation GetLicenseInformation(string promoTag);
        bool IsLicenseActivated(string promoTag);
        /// <summary>
        /// Takes an existing LicenseInformation, as returned by GetLicenseInformation, and the
        /// TimeSpan to record.
        /// </summary>
        void UpdateRuntimeAndLastOnlineCheck(LicenseInformation licenseInformation, TimeSpan timeSpan);
    }
}
