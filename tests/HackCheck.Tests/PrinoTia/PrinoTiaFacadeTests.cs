using AbLanguage;
using AbLog.Commons.Interfaces;
using AlbeLix.Models;
using PrinoTia;
using PrinoTia.Model.Enums;
using PrinoTia.Model.Models;
using PrinoTia.Model.Providers;
using PrinoTia.Model.Registration.Local;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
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

            var local = new LocalRegistrationService(new LocalRegistrationEndpoint(folder.Path), new RegistrationTimeProvider());
            var user = new User { Email = "stored@example.com" };
            local.SetLocalUser(user);
            local.AddProgramRegistration(new ProgramRegistration(app) { IsActivated = true, FirstLaunchDateTime = DateTime.UtcNow.AddDays(-10) });
            local.AddLicenseInformation(app.PromoTag, "ABCD-EFGH-JKLM", "activation", TimeSpan.FromDays(10));

            PrinoTiaFacade.Compose(app, new CultureInfo("en-US"), new SilentLog(), PrinoTiaTypeEnum.Default, new Language());

            Assert.Equal("stored@example.com", PrinoTiaFacade.GetUserEmail());
            Assert.Equal(user.AbUserId, PrinoTiaFacade.GetUserId());
            Assert.Equal(20, PrinoTiaFacade.TrialDaysLeft(30));
            Assert.InRange(PrinoTiaFacade.GetDaysUntilLicenseExpires(), 9, 10);
        }

        /// <summary>
        /// The view models that the facade builds want a logger.
        /// </summary>
        private class SilentLog : IAbLog
        {
            public bool IsUnlocked => true;
            public void Debug(string message) { }
            public void Info(string message) { }
            public void Info(string message, Exception exception) { }
            public void Warn(string message) { }
            public void Warn(string message, Exception exception) { }
            public void Error(string message) { }
            public void Error(Exception exception) { }
            public void Error(string message, Exception exception) { }
            public void Fatal(string message, Exception exception) { }
            public IEnumerable<string> FetchBufferedLogItems() => Array.Empty<string>();
            public Task Flush() => Task.CompletedTask;
            public void Lock() { }
            public void Unlock() { }
            public void Shutdown() { }
        }
    }
}
