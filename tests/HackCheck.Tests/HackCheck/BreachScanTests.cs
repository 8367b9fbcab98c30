/*
 * The scanner's account scan runs against a RunningStubServer that the class shares, with a fresh
 * temporary storage folder for each test. The constructor points the breach host, the translation
 * host and the storage folder at these before it builds the MainViewModel and the Scanner. Each
 * test creates its accounts through MainViewModel.AddAccount and scans them with
 * Scanner.ScanAccount. It then checks the breaches shown on the account, the ones reported as new,
 * the stored BreachStorage, and the ignore and resolve states. Translated descriptions arrive
 * later, so the tests poll for them.
 */
using AccountAlarm.TranslationApi;
using HackCheck.Helper;
using HackCheck.Model;
using HackCheck.Model.HaveIBeenPwned;
using HackCheck.Model.Storage;
using HackCheck.ViewModel.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace HackCheck.Tests.HackCheck
{
    /// <summary>
    /// The scan of an account as the scanner makes it, against the stand-ins of the breach database
    /// (jane.doe@mail.example is in the breaches of shop.example and forum.example) and of the
    /// translation service, with the storage in a temporary folder. The classes of its collection set
    /// the program's statics (storage folder, hosts), so they run one after the other.
    /// </summary>
    [Collection("HackCheck statics")]
    public sealed class BreachScanTests : IClassFixture<RunningStubServer>, IDisposable
    {
        /// <summary>
        /// xUnit builds one instance of the class per test, so each test gets its own empty folder.
        /// Dispose releases it.
        /// </summary>
        private readonly TempFolder _folder = new TempFolder();
        private readonly MainViewModel _mainViewModel;
        private readonly Scanner _scanner;

        /// <summary>
        /// The hosts and the folder are statics. They are set again on every construction, before
        /// the view model loads, so each test reads from this server and an empty folder.
        /// </summary>
        public BreachScanTests(RunningStubServer server)
        {
            HaveIBeenPwnedApi.RemoteBreachHost = server.Address;
            TranslationApiAccess.RemoteTranslationHost = server.Address;
            StorageHelper.Folder = _folder.Path;
            _mainViewModel = new MainViewModel(new TestLog(), null);
            _scanner = new Scanner(new TestLog(), _mainViewModel, false);
        }

        public void Dispose() => _folder.Dispose();

        /// <summary>
        /// AddAccount appends to AccountsToCheck, so the last entry is the account just added.
        /// </summary>
        private MailViewModel AddAccount(string emailOrPhone)
        {
            _mainViewModel.AddAccount(emailOrPhone);
            return _mainViewModel.AccountsToCheck.Last();
        }

        [Fact]
        public async Task AccountWithBreachesGetsThemShownKeptAndTranslated()
        {
            var account = AddAccount("jane.doe@mail.example");

            // ScanAccount returns only the breaches that are new for the account. The account also
            // shows them in Breaches.
            var newBreaches = await _scanner.ScanAccount(account);

            Assert.Equal(new[] { "forum.example", "shop.example" }, account.Breaches.Select(b => b.Domain).OrderBy(d => d));
            Assert.Equal(new[] { "ForumExample", "ShopExample" }, newBreaches.Select(b => b.Name).OrderBy(n => n));
            // The new breaches are also saved to BreachStorage in the temporary folder.
            Assert.Equal(new[] { "ForumExample", "ShopExample" }, StorageHelper.Load<BreachStorage>().Breaches.Select(b => b.Name).OrderBy(n => n));
            // A second scan of the same account reports nothing new, because both breaches are
            // already known.
            Assert.Empty(await _scanner.ScanAccount(account));

            var shop = account.Breaches.Single(b => b.Domain == "shop.example");
            // The translation arrives after the scan returns, so the test polls up to 50 times at
            // 100 ms, about five seconds. The server's translation is expected to equal the
            // description with its HTML stripped.
            for (var i = 0; i < 50 && shop.TranslatedDescription == null; i++)
                await Task.Delay(100);
            Assert.Equal(GeneralHelper.StripHtml(shop.Description), shop.TranslatedDescription);
        }

        [Fact]
        public async Task TranslationMergeAddsABreachNotShownYetAndKeepsTheShownOnesIgnoreState()
        {
            // The account already shows the shop breach, marked as ignored. The fresh list holds
            // forum first and shop second.
            var account = new MailViewModel(new MailModel("jane.doe@mail.example"));
            account.Breaches = new List<BreachViewModel> { new BreachViewModel { Title = "Shop", Domain = "shop.example", Description = "Shop", IgnoreBreach = true } };
            var fresh = new List<BreachViewModel>
            {
                new BreachViewModel { Title = "Forum", Domain = "forum.example", Description = "Forum" },
                new BreachViewModel { Title = "Shop", Domain = "shop.example", Description = "Shop" }
            };

            // The translated description of the fresh shop entry is the sign that the merge has
            // run, so the test waits for it before checking.
            GeneralHelper.TranslateBreaches(new TestLog(), fresh, account);
            for (var i = 0; i < 50 && fresh[1].TranslatedDescription == null; i++)
                await Task.Delay(100);

            // The breach already shown keeps its place, and the breach not yet shown is appended
            // after it.
            Assert.Equal(new[] { "shop.example", "forum.example" }, account.Breaches.Select(b => b.Domain));
            // The ignore state of the shown shop breach is carried over to its fresh counterpart.
            Assert.True(fresh[1].IgnoreBreach);
        }

        [Fact]
        public async Task PhoneAccountIsAskedForByItsDigits()
        {
            var account = AddAccount("+49 151 12345678");

            await _scanner.ScanAccount(account);

            // The phone account is expected to find exactly one breach, the one the server holds
            // for the number's digits.
            Assert.Equal("telecom.example", account.Breaches.Single().Domain);
        }

        [Fact]
        public async Task AccountWithoutBreachesStaysClean()
        {
            // For an account the server knows no breach of, nothing is new, nothing is shown and
            // nothing is stored.
            var account = AddAccount("clean@mail.example");

            Assert.Empty(await _scanner.ScanAccount(account));
            Assert.Empty(account.Breaches);
            Assert.Empty(StorageHelper.Load<BreachStorage>().Breaches);
        }

        [Fact]
        public async Task IgnoredAndResolvedStatesAreCarriedToTheNextScan()
        {
            var account = AddAccount("jane.doe@mail.example");
            await _scanner.ScanAccount(account);
            account.SetIgnored(account.Breaches.Single(b => b.Domain == "shop.example"), true);
            account.SetResolved(account.Breaches.Single(b => b.Domain == "forum.example"), true);
            // The states are saved before the reload; without this, the new view model would load
            // the account without them.
            _mainViewModel.SaveAccounts();

            var reloaded = new MainViewModel(new TestLog(), null).AccountsToCheck.Single();
            // The rescan must merge the stored states into the breaches fetched again, or both
            // would come back unset.
            await _scanner.ScanAccount(reloaded);

            var shop = reloaded.Breaches.Single(b => b.Domain == "shop.example");
            var forum = reloaded.Breaches.Single(b => b.Domain == "forum.example");
            Assert.True(shop.IgnoreBreach);
            Assert.False(shop.ResolveBreach);
            Assert.False(forum.IgnoreBreach);
            Assert.True(forum.ResolveBreach);
            // The stored hash is the same in every run, not only in this process.
            Assert.Equal(new[] { 610112394 }, reloaded.IgnoredBreaches);
        }
    }
}
