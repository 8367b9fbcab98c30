/*
 * Counts whole UTC calendar days from a registration's first launch to the injected clock's date,
 * and derives the remaining trial days and expiry from that count.
 */
using AlbeLix.Helper;
using PrinoTia.Model.Models;
using PrinoTia.Model.Providers.Interfaces;

namespace PrinoTia.Model.Providers
{
    public class TrialCalculationProvider : ITrialCalculationProvider
    {
        private IRegistrationTimeProvider _registrationTimeProvider;

        public TrialCalculationProvider(IRegistrationTimeProvider registrationTimeProvider)
        {
            Guard.ThrowIfNull(registrationTimeProvider);
            _registrationTimeProvider = registrationTimeProvider;
        }

        public int GetDaysUntilTrialExpires(ProgramRegistration programRegistration, int days = 30)
        {
            var difference = this.GetDaysSinceInstallation(programRegistration);
            return (days - difference);
        }

        public int GetDaysSinceInstallation(ProgramRegistration programRegistration)
        {
            // A null registration counts as zero days used, so it keeps the full trial and never
            // expires.
            if (programRegistration is null) return 0;

            var installationDate = programRegistration.FirstLaunchDateTime.ToUniversalTime().Date;
            var today = _registrationTimeProvider.UtcNow().Date;

            // Both values are dates at midnight, so the span is whole days: a first launch on the
            // 1st with today the 11th gives 10.
            var difference = today - installationDate;

            return difference.Days;
        }

        public bool HasProgramExpired(ProgramRegistration programRegistration, int days = 30)
        {
            var difference = GetDaysSinceInstallation(programRegistration);
            // With 30 days, expiry starts at day 31, because day 30 still leaves zero remaining.
            return (days - difference) < 0;
        }
    }
}
