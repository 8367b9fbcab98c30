/*
 * Computes trial state from a ProgramRegistration: days remaining, days since installation, and
 * whether it has expired.
 */
using PrinoTia.Model.Models;

namespace PrinoTia.Model.Providers.Interfaces
{
    public interface ITrialCalculationProvider
    {
        /// <summary>
        /// days is the trial length and defaults to 30, as in HasProgramExpired.
        /// </summary>
        int GetDaysUntilTrialExpires(ProgramRegistration programRegistration, int days = 30);
        int GetDaysSinceInstallation(ProgramRegistration programRegistration);
        bool HasProgramExpired(ProgramRegistration programRegistration, int days = 30);
    }
}
