/*
 * Holds the stored user, license entries kept in older registration files, and the program
 * registrations. Add keeps one registration per app id and name at the newest version and clears
 * activation on what it stores. Equality compares the user and the registrations regardless of
 * order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using AlbeLix.Helper;
using PrinoTia.Model.Models;

namespace PrinoTia.Model.Registration.Local.Models;

public class LocalRegistrationData 
{
    public User User { get; set; }
    public List<LicenseInformation> LicenseInformationList { get; set; }
    public List<ProgramRegistration> ProgramRegistrations { get; set; }

    [JsonConstructor]
    public LocalRegistrationData()
    {
        LicenseInformationList = new List<LicenseInformation>();
        ProgramRegistrations = new List<ProgramRegistration>();
    }

    public void Add(ProgramRegistration registration)
    {
        Guard.ThrowIfNull(registration);

        var versionWasReplaced = false;
        // Each stored entry with the same AppId and AppName (ordinal comparison) and a version no
        // higher than the new one is overwritten with this same object, e.g. stored 1.0 and new
        // 1.5.
        for (int i = 0; i < ProgramRegistrations.Count; i++)
        {
            if (this.ProgramRegistrations[i].ProgramInformation.AppId == registration.ProgramInformation.AppId 
                && string.Equals(this.ProgramRegistrations[i].ProgramInformation.AppName, registration.ProgramInformation.AppName))
            {
                if (this.ProgramRegistrations[i].ProgramInformation.Version <= registration.ProgramInformation.Version) // replace data with the new version
                {
                    this.ProgramRegistrations[i] = registration;
                    // In both paths the caller's registration object itself is stored and marked
                    // unactivated.
                    this.ProgramRegistrations[i].IsActivated = false;
                    versionWasReplaced = true;
                }
            }
        }

        // If only newer versions are stored, e.g. stored 2.0 and new 1.5, nothing is replaced and
        // the older registration is appended beside it.
        if (!versionWasReplaced) // if no instance was found: add new entry
        {
            registration.IsActivated = false;
            this.ProgramRegistrations.Add(registration);
        }
    }

    public override bool Equals(object obj)
    {
        if (obj is not LocalRegistrationData data) return false;

        var programRegistrationEquals = false;

        if (this.ProgramRegistrations != null && data.ProgramRegistrations != null)
        {
            // Counts must match and each entry here must be found in the other list through
            // ProgramRegistration.Equals, so order is ignored.
            programRegistrationEquals =
                this.ProgramRegistrations.Count == data.ProgramRegistrations.Count && this.ProgramRegistrations.All(k => data.ProgramRegistrations.Contains(k));
        }
        else
        {
            programRegistrationEquals = this.ProgramRegistrations == null && data.ProgramRegistrations == null;
        }

        var userEquals = object.Equals(this.User, data.User);

        return programRegistrationEquals && userEquals;
    }

    public override int GetHashCode()
    {
        var hash = 13;
        if (this.User != null)
            hash = hash * 7 + this.User.GetHashCode();
        if (this.ProgramRegistrations != null && ProgramRegistrations.Count > 0)
            hash = hash * 7 + this.ProgramRegistrations.GetHashCode();
        return hash;
    }
}
