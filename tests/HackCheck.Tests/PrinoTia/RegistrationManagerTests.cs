/*
 * Tests RegistrationManager against the servers from RunningStubServer, with local state kept in a
 * temporary folder per test. Each test builds an AppInformation and a manager, drives one
 * registration or license path, and then checks what the manager, its local service or a second
 * manager reads back. One path goes through OnlineRegistrationViewModel and waits for a Mediator
 * message before checking the stored user.
 */
using AbLanguage;
using AlbeLix.Models;
using PrinoTia.Model.Models;
using PrinoTia.Model.Providers;
using PrinoTia.Model.Registration;
using PrinoTia.Model.Registration.Enums;
using PrinoTia.Model.Registration.Local;
using PrinoTia.Model.Registration.Remote;
using PrinoTia.Model.Registration.Remote.Enums;
using PrinoTia.ViewModel.Mediator;
using PrinoTia.ViewModel.ViewModels.Default.Pages;
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace HackCheck.Tests.PrinoTia
{
    /// <summary>
    /// The fixture starts one server for the whole class, and every test reuses its address.
    /// </summary>
    public class RegistrationManagerTests : IClassFixture<RunningStubServer>
    {
        private static readonly CultureInfo _culture = new CultureInfo("en-US");

        private readonly RunningStubServer _server;

        public RegistrationManagerTests(RunningStubServer server)
        {
            _server = server;
        }

        /// <summary>
        /// The LiteRegistration flag decides which path registration takes, so tests pick it per
        /// case.
        /// </summary>
        private static AppInformation NewApp(bool liteRegistration)
        {
            return new AppInformation
            {
                AppId = 7,
                AppName = "HackCheck",
                Version = 2.1,
                PromoTag = "hackcheck",
                Features = new Features { LiteRegistration = liteRegistration }
            };
        }

        /// <summary>
        /// The manager's local service is handed back through out, so tests can seed or inspect the
        /// stored state directly.
        /// </summary>
        private RegistrationManager NewManager(TempFolder folder, out LocalRegistrationService local)
        {
            // The local service and the trial calculation share one time provider, so both measure
            // time the same way.
            var timeProvider = new RegistrationTimeProvider();
            local = new LocalRegistrationService(new LocalRegistrationEndpoint(folder.Path), timeProvider);

            return new RegistrationManager(
                new RemoteLicenseService(new RemoteLicenseEndpoint(_server.Address, "token"), null),
                new RemoteRegistrationService(new RemoteRegistrationEndpoint(_server.Address, "token"), null),
                local,
                new EmailValidationProvider(null),
                new TrialCalculationProvider(timeProvider),
                null);
        }

        [Fact]
        public async Task BuildWithoutLiteRegistrationIsRegisteredAtOnce()
        {
            using var folder = new TempFolder();
            var app = NewApp(false);

            var status = await NewManager(folder, out _).RegisterProgramOnline(app, _culture, CancellationToken.None);

            Assert.Equal(RegistrationStatus.Registered, status);
            // A fresh manager over the same folder also reports the app as registered, which shows
            // that the registration was written to disk and not just held in memory.
            Assert.True(NewManager(folder, out _).GotRegisteredAlready(app));
        }

        [Fact]
        public async Task RequestedActivationLinkLeavesARegistrationWaitingForActivation()
        {
            using var folder = new TempFolder();
            var app = NewApp(true);
            var manager = NewManager(folder, out var local);
            var user = new User { Email = "waiting@example.com", FirstName = "Ada", LastName = "Byron" };

            var response = await manager.SendActivationLink(user, app, _culture, CancellationToken.None);

            Assert.Equal(ActivationLinkStatus.Created, response.ActivationLinkStatus);
            // A registration is stored as soon as the link is requested, but it stays inactive
            // until the link is used.
            Assert.False(local.GetProgramRegistration(app.AppId, app.Version).IsActivated);
            Assert.False(manager.GotRegisteredAlready(app));
            Assert.Equal("waiting@example.com", manager.GetUser().Email);
        }

        [Fact]
        public async Task RegistrationFormSendsTheNamesAsTheyWereEdited()
        {
            using var folder = new TempFolder();
            var app = NewApp(true);
            var manager = NewManager(folder, out var local);
            // The stored user seeds the form with the old names, so the edited names must be the
            // ones that reach the manager.
            local.SetLocalUser(new User { Email = "form@example.com", FirstName = "Ada", LastName = "Byron" });
            var mediator = new Mediator();
            var linkSent = new TaskCompletionSource();
            mediator.Register(RegistrationMediatorToken.ShowWaitingForActivation, _ => linkSent.SetResult());
            var form = new OnlineRegistrationViewModel(manager, new EmailValidationProvider(null), mediator, new TestLog(), app, _culture, new Language());

            form.FirstName = "Grace";
            form.LastName = "Hopper";
            // RequestRegistration runs without being awaited, so the test waits for the
            // ShowWaitingForActivation message. WaitAsync throws TimeoutException if it doesn't
            // arrive within 10 seconds.
            form.RequestRegistration(null);
            await linkSent.Task.WaitAsync(TimeSpan.FromSeconds(10));

            Assert.Equal("Grace", manager.GetUser().FirstName);
            Assert.Equal("Hopper", manager.GetUser().LastName);
        }

        [Fact]
        public void OfflineRegistrationBehindTheUnlockKeyActivatesTheProgram()
        {
            using var folder = new TempFolder();
            var app = NewApp(true);
            var manager = NewManager(folder, out _);
            var unlockKeyValidation = new UnlockKeyValidationProvider();

            // The key check and the offline registration are separate calls. The key is expected
            // to be rejected, and RegisterProgramOffline is then called on its own.
            Assert.False(unlockKeyValidation.ValidateUnlockKey(app.AppName, "HC-1234-5678"));

            manager.RegisterProgramOffline(app);

            Assert.True(manager.GotRegisteredAlready(app));
        }

        [Fact]
        public async Task LicenseActivationIsRefused()
        {
            using var folder = new TempFolder();
            var app = NewApp(false);
            var manager = NewManager(folder, out _);

            await manager.ActivateLicense("ABCD-EFGH-JKLM", app);

            // After the refused activation, the manager is expected to report 0 days until the
            // license expires.
            Assert.Equal(0, manager.GetDaysUntilLicenseExpires(app));
        }
    }
}
