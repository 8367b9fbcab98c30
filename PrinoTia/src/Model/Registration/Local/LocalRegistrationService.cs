/*
 * Keeps cached copies of the registration data and the license data and moves them to and from
 * storage through ILocalRegistrationEndpoint. Most reading methods reload the cache first,
 * replacing whatever was held, while SetLocalUser, AddProgramRegistration,
 * UpdateProgramRegistration and UpdateRuntimeAndLastOnlineCheck work on the cache as it stands and
 * then write the whole object back. The two Create...IfNecessary helpers act only when a reload
 * left a cache null; they read once more and fall back to a new object. Licenses kept in the
 * registration data are merged into the license data when it is read.
 */
using System;
using System.Linq;
using AlbeLix.Helper;
using PrinoTia.Model.Models;
using PrinoTia.Model.Providers.Interfaces;
using PrinoTia.Model.Registration.Local.Interfaces;
using PrinoTia.Model.Registration.Local.Models;

namespace PrinoTia.Model.Registration.Local;

public class LocalRegistrationService : ILocalRegistrationService
{
    private LocalLicenseData _localLicenseData;
    private LocalRegistrationData _localRegistrationData;
    private readonly ILocalRegistrationEndpoint _localRegistrationEndpoint;
    private readonly IRegistrationTimeProvider _registrationTimeProvider;

    public LocalRegistrationService(ILocalRegistrationEndpoint localRegistrationEndpoint, IRegistrationTimeProvider registrationTimeProvider)
    {
        Guard.ThrowIfNull(localRegistrationEndpoint);
        Guard.ThrowIfNull(registrationTimeProvider);

        _localRegistrationEndpoint = localRegistrationEndpoint;
        _registrationTimeProvider = registrationTimeProvider;

        // Until the first reload, methods that use the cache directly see these empty objects,
        // whose User is null.
        _localRegistrationData = new LocalRegistrationData();
        _localLicenseData = new LocalLicenseData();
    }

    public bool HasLocalUserEmail()
    {
        _localRegistrationData = _localRegistrationEndpoint.ReadRegistrationData();
        return _localRegistrationData?.User != null && !string.IsNullOrWhiteSpace(_localRegistrationData.User.Email);
    }

    public string GetLocalUserEmail()
    {
        _localRegistrationData = _localRegistrationEndpoint.ReadRegistrationData();
        return _localRegistrationData?.User?.Email ?? string.Empty;
    }

    public bool IsMajorVersionActivated(int appId, double versionNumber)
    {
        _localRegistrationData = _localRegistrationEndpoint.ReadRegistrationData();

        if (_localRegistrationData == null)
        {
            return false;
        }

        // Only the major version matters: Math.Floor maps both 2.1 and 2.9 to 2, so an activated
        // 2.1 entry answers true for 2.9.
        var query = _localRegistrationData.ProgramRegistrations.Where(
            p => p.ProgramInformation.AppId == appId 
                 && p.IsActivated 
                 && Math.Floor(p.ProgramInformation.Version) == Math.Floor(versionNumber));

        return query.Any();
    }

    public User GetLocalUser()
    {
        _localRegistrationData = _localRegistrationEndpoint.ReadRegistrationData();
        // When nothing could be read, the helper builds and saves new data with a fresh User. Data
        // that was read but has no User is returned as is, so the result can still be null.
        CreateRegistrationDataIfNecessary();
        return _localRegistrationData.User;
    }

    public void SetLocalUser(User user)
    {
        Guard.ThrowIfNull(user);
        // Without a reload this writes back whatever was last read, or the constructor's empty
        // object.
        CreateRegistrationDataIfNecessary();

        _localRegistrationData.User = user;
        _localRegistrationEndpoint.Write(_localRegistrationData);
    }

    public void AddProgramRegistration(ProgramRegistration registration)
    {
        Guard.ThrowIfNull(registration);
        CreateRegistrationDataIfNecessary();

        // DateTime.MinValue is the unset default, so an unset first launch is stamped with the
        // provider's UTC time.
        if (registration.FirstLaunchDateTime == DateTime.MinValue)
        {
            registration.FirstLaunchDateTime = _registrationTimeProvider.UtcNow();
        }

        // This calls List.Add directly, not LocalRegistrationData.Add, so no existing entry is
        // replaced and IsActivated is kept.
        _localRegistrationData.ProgramRegistrations.Add(registration);
        _localRegistrationEndpoint.Write(_localRegistrationData);
    }

    public ProgramRegistration GetProgramRegistration(int appId, double versionNumber)
    {
        _localRegistrationData = _localRegistrationEndpoint.ReadRegistrationData();

        if (_localRegistrationData == null)
        {
            return null;
        }

        // Within one major version the highest stored version wins, e.g. entries 3.0 and 3.2 with
        // a request for 3.9 return 3.2. The result is null when none match.
        var query = _localRegistrationData.ProgramRegistrations
            .Where(p => p.ProgramInformation.AppId == appId
                        && Math.Floor(p.ProgramInformation.Version) == Math.Floor(versionNumber))
            .OrderByDescending(p => p.ProgramInformation.Version);

        return query.FirstOrDefault();
    }

    public void UpdateProgramRegistration(ProgramRegistration registration)
    {
        Guard.ThrowIfNull(registration);

        CreateRegistrationDataIfNecessary();
        // Unlike the lookups above, this needs the exact version. A match gets only its first
        // launch time and activation copied, while a miss is appended.
        var data = _localRegistrationData.ProgramRegistrations.FirstOrDefault(
            d => d.ProgramInformation.AppId == registration.ProgramInformation.AppId 
                 && d.ProgramInformation.Version == registration.ProgramInformation.Version);

        if (data != null)
        {
            data.FirstLaunchDateTime = registration.FirstLaunchDateTime;
            data.IsActivated = registration.IsActivated;
        }
        else
        {
            _localRegistrationData.ProgramRegistrations.Add(registration);
        }

        _localRegistrationEndpoint.Write(_localRegistrationData);
    }

    public void AddLicenseInformation(string promoTag, string license, string activation, TimeSpan remainingRunTime)
    {
        Guard.ThrowIfNullOrWhitespace(activation);
        Guard.ThrowIfNullOrWhitespace(license);
        Guard.ThrowIfNullOrWhitespace(promoTag);

        _localLicenseData = _localRegistrationEndpoint.ReadLicenseData();

        // ensure that license data is not null
        CreateLicenseDataIfNecessary();

        UpdateLicenseInformation(promoTag, license, activation, remainingRunTime);
        _localRegistrationEndpoint.Write(_localLicenseData);
    }

    public LicenseInformation GetLicenseInformation(string promoTag)
    {
        _localLicenseData = _localRegistrationEndpoint.ReadLicenseData();
        _localRegistrationData = _localRegistrationEndpoint.ReadRegistrationData();

        // Null is returned only when both files are missing or unreadable; if just one exists, the
        // other side is treated as empty. The promo tag is matched ignoring case.
        if (_localLicenseData == null && _localRegistrationData == null) {
            return null;
        }

        CreateLicenseDataIfNecessary();

        // transfer licenses saved in the registration data to the license data
        TransferLicenseInformationIfNecessary();

        return _localLicenseData.LicenseInformationList.FirstOrDefault(
            l => l.PromoTag.ToLower().Equals(promoTag.ToLower()));
    }

    /// <summary>
    /// Only for this merge a stored entry gives way when the registration copy has a later
    /// LastOnlineCheck, and a missing one is added.
    /// </summary>
    private void TransferLicenseInformationIfNecessary()
    {
        if (_localRegistrationData == null || _localRegistrationData.LicenseInformationList.Count <= 0) return;

        foreach (var li in _localRegistrationData.LicenseInformationList)
        {
            // Promo tags are compared here by exact, case-sensitive equality. The registration
            // list is left unchanged, so the merge runs and the license file is rewritten on every
            // call while that list is non-empty.
            var licenseInfo = _localLicenseData.LicenseInformationList.FirstOrDefault(x => x.PromoTag == li.PromoTag);
                
            if (licenseInfo != null)
            {
                if (li.LastOnlineCheck > licenseInfo.LastOnlineCheck)
                {
                    _localLicenseData.LicenseInformationList.Remove(licenseInfo);
                    _localLicenseData.LicenseInformationList.Add(li);
                }
            }
            else
            {
                _localLicenseData.LicenseInformationList.Add(li);
            }
        }

        _localRegistrationEndpoint.Write(_localLicenseData);
    }

    public bool IsLicenseActivated(string promoTag)
    {
        Guard.ThrowIfNullOrWhitespace(promoTag);

        _localLicenseData = _localRegistrationEndpoint.ReadLicenseData();

        // Only the presence of an entry with the promo tag, ignoring case, is checked; ValidUntil
        // is not consulted.
        if (_localLicenseData?.LicenseInformationList == null)
        {
            return false;
        }

        return _localLicenseData.LicenseInformationList.Any(
            x => x.PromoTag.ToLower().Equals(promoTag.ToLower()));
    }

    public void UpdateRuntimeAndLastOnlineCheck(LicenseInformation licenseInformation, TimeSpan timeSpan)
    {
        Guard.ThrowIfNull(licenseInformation, string.Empty);

        licenseInformation.LastOnlineCheck = DateTime.UtcNow;
        licenseInformation.UpdateValidUntil(timeSpan);
        // Remove finds the stored entry through LicenseInformation.Equals, which compares license,
        // promo tag and activation ignoring case, so the updated object takes its place at the end
        // of the list. No reload happens: the cache is whatever the last read, such as
        // GetLicenseInformation, or the constructor left.
        _localLicenseData.LicenseInformationList.Remove(licenseInformation);
        _localLicenseData.LicenseInformationList.Add(licenseInformation);

        _localRegistrationEndpoint.Write(_localLicenseData);
    }

    private void CreateRegistrationDataIfNecessary()
    {
        if (_localRegistrationData == null)
        {
            if (_localRegistrationEndpoint != null)
            {
                // create from local file
                _localRegistrationData = _localRegistrationEndpoint.ReadRegistrationData()
                                         ?? new LocalRegistrationData();

                // A User missing from the stored data is created and saved at once, so its new id
                // survives the next reload.
                if (_localRegistrationData.User == null)
                {
                    _localRegistrationData.User = new User();
                    _localRegistrationEndpoint.Write(_localRegistrationData);
                }
            }
            else
            {
                // create a new object
                _localRegistrationData = new LocalRegistrationData();

                if (_localRegistrationData.User == null)
                {
                    _localRegistrationData.User = new User();
                }
            }
        }
    }

    private void CreateLicenseDataIfNecessary()
    {
        if (_localLicenseData == null)
        {
            _localLicenseData = _localRegistrationEndpoint != null 
                ? _localRegistrationEndpoint.ReadLicenseData() ?? new LocalLicenseData()
                : new LocalLicenseData();
        }
    }

    private void UpdateLicenseInformation(string promoTag, string license, string activation, TimeSpan remainingRunTime)
    {
        var info = _localLicenseData.LicenseInformationList.FirstOrDefault(
            x => x.PromoTag.ToLower().Equals(promoTag.ToLower()));
        // Removing any entry with the same promo tag, ignoring case, keeps at most one entry per
        // tag. The new entry's ValidUntil is now plus the runtime, or null for a zero runtime.
        if (info != null) _localLicenseData.LicenseInformationList.Remove(info);
        _localLicenseData.LicenseInformationList.Add(new LicenseInformation(promoTag, license, activation, remainingRunTime));
    }
}
