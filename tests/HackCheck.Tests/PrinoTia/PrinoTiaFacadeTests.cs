/*
 * Checks that PrinoTiaFacade, once composed, answers the user's email and id, the trial days left
 * and the license days from data a LocalRegistrationService has written into a temporary folder.
 * The data is stored before Compose is called. The last license write comes after Compose, and the
 * facade is still expected to report it.
 */
using AbLanguage;
using AlbeLix.Models;
using PrinoTia;
using PrinoTia.Model.Enums;
using PrinoTia.Model.Models;
using PrinoTia.Model.Providers;
using PrinoTia.Model.Registration.Local;
using System;
using System.Globalization;
using Xunit;

namespace HackCheck.Tests.PrinoTia
{
    public class PrinoTiaFacadeTests
    {
        [Fact]
        public void ComposedFacadeAnswersFromTheStoredData()
        {
            using var folder = new TempFolder();
            // An absolute company name puts the company's local data folder into the temporary folder.
            var app = new AppInformation
            {
                AppId = 7,
                AppName = "HackCheck",
                Title = "HackCheck",
                CompanyName = folder.Path,
                Version = 2.1,
                PromoTag = "hackcheck",
                Features = new Features { LiteRegistration = true }
            };

            // The service writes into the same temporary folder that the company name points the
            // facade at, so both see the same stored data.
            var local = new LocalRegistrationService(new LocalRegistrationEndpoint(folder.Path), new RegistrationTimeProvider());
            var user = new User { Email = "stored@example.com" };
            local.SetLocalUser(user);
            local.AddProgramRegistration(new ProgramRegistration(app) { IsActivated = true, FirstLaunchDateTime = DateTime.UtcNow.AddDays(-10) });
            local.AddLicenseInformation(app.PromoTag, "ABCD-EFGH-JKLM", "activation", TimeSpan.FromDays(10));

            PrinoTiaFacade.Compose(app, new CultureInfo("en-US"), new TestLog(), PrinoTiaTypeEnum.Default, new Language());

            Assert.Equal("stored@example.com", PrinoTiaFacade.GetUserEmail());
            Assert.Equal(user.AbUserId, PrinoTiaFacade.GetUserId());
            // The first launch was 10 days ago and the trial lasts 30 days, so 30 - 10 = 20 days
            // are left.
            Assert.Equal(20, PrinoTiaFacade.TrialDaysLeft(30));
            // The 10-day license was added moments before, so whole days left can come out as 10
            // or 9 depending on how the remaining time rounds.
            Assert.InRange(PrinoTiaFacade.GetDaysUntilLicenseExpires(), 9, 10);

            // The same license is stored again with a zero duration, and the facade is expected to
            // read that as no expiry, reported as int.MaxValue.
            local.AddLicenseInformation(app.PromoTag, "ABCD-EFGH-JKLM", "activation", TimeSpan.Zero);
            Assert.Equal(int.MaxValue, PrinoTiaFacade.GetDaysUntilLicenseExpires());
        }
    }
}
