using AccountAlarm.TranslationApi;
using HackCheck.Helper;
using HackCheck.Model;
using HackCheck.Model.HaveIBeenPwned;
using HackCheck.Model.Storage;
using HackCheck.ViewModel.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace HackCheck.Tests.HackCheck
{
    /// <summary>
    /// The scan of one account as the scanner makes it, against the stand-ins of the breach database
    /// (jane.doe@mail.example is in two breaches) and of the translation service.
    /// </summary>
    public class BreachScanTests : IClassFixture<RunningStubServer>
    {
        public BreachScanTests(RunningStubServer server)
        {
            HaveIBeenPwnedApi.RemoteBreachHost = server.Address;
            TranslationApiAccess.RemoteTranslationHost = server.Address;
        }

        [Fact]
        public async Task AccountWithBreachesGetsThemKeptAndTranslated()
        {
            var account = new MailViewModel { Email = "jane.doe@mail.example" };
            var scanner = new Scanner(new TestLog(), new MainViewModel(), false);

            var newBreaches = await scanner.ScanAccount(account);

            Assert.Equal(new[] { "ForumExample", "ShopExample" }, newBreaches.Select(b => b.Name).OrderBy(n => n));
            Assert.Equal(new[] { "forum.example", "shop.example" }, account.Breaches.Select(b => b.Domain).OrderBy(d => d));
            Assert.Empty(await scanner.ScanAccount(account));

            var shop = account.Breaches.Single(b => b.Domain == "shop.example");
            for (var i = 0; i < 50 && shop.TranslatedDescription == null; i++)
                await Task.Delay(100);
            Assert.Equal(GeneralHelper.StripHtml(shop.Description), shop.TranslatedDescription);
        }

        [Fact]
        public async Task AccountWithoutBreachesStaysClean()
        {
            var account = new MailViewModel { Email = "clean@mail.example" };

            Assert.Empty(await new Scanner(new TestLog(), new MainViewModel(), false).ScanAccount(account));
            Assert.Empty(account.Breaches);
        }
    }
}
