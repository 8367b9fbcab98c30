using HackCheck.Helper;
using HackCheck.Model;
using HackCheck.Model.Storage;
using HackCheck.ViewModel.ViewModels;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace HackCheck.Tests.HackCheck
{
    // MainViewModel runs here without HackCheckBaseViewModel, which needs the WPF application.
    [Collection("HackCheck statics")]
    public class AccountStorageTests
    {
        [Fact]
        public void AddedAccountsAreLoadedAgainAfterARestart()
        {
            using var folder = new TempFolder();
            StorageHelper.Folder = folder.Path;

            var mainViewModel = new MainViewModel(new TestLog(), null);
            mainViewModel.AddAccount("someone@example.com");
            mainViewModel.AddAccount("+49 170 1234567");

            var accounts = new MainViewModel(new TestLog(), null).AccountsToCheck;
            Assert.Equal(new[] { "someone@example.com", "+49 170 1234567" }, accounts.Select(x => x.Email));
            Assert.Equal(new[] { AccountType.Email, AccountType.Telephone }, accounts.Select(x => x.AccountType));
        }

        [Fact]
        public void AnIgnoredBreachStaysIgnoredAfterARestart()
        {
            using var folder = new TempFolder();
            StorageHelper.Folder = folder.Path;
            var mainViewModel = new MainViewModel(new TestLog(), null);
            mainViewModel.AddAccount("someone@example.com");
            mainViewModel.AccountsToCheck[0].SetIgnored(new BreachViewModel { Title = "Adobe", Domain = "adobe.com" }, true);
            mainViewModel.SaveAccounts();

            var account = new MainViewModel(new TestLog(), null).AccountsToCheck[0];
            var breaches = new List<BreachViewModel>
            {
                new BreachViewModel { Title = "Adobe", Domain = "adobe.com" },
                new BreachViewModel { Title = "LinkedIn", Domain = "linkedin.com" }
            };
            GeneralHelper.TransferIgnoreValues(breaches, account);

            Assert.Equal(new[] { true, false }, breaches.Select(x => x.IgnoreBreach));
            // The stored hash is the same in every run, not only in this process.
            Assert.Equal(new[] { -1760924751 }, account.IgnoredBreaches);
        }
    }
}
