/*
 * Accounts added through one MainViewModel are read back by a second MainViewModel that is built
 * on the same storage folder. The test checks that both the entered texts and their account types
 * come back in the order they were added.
 */
using HackCheck.Model;
using HackCheck.Model.Storage;
using HackCheck.ViewModel.ViewModels;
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
            // The temporary storage folder is set before any view model is built, so both view
            // models work on the same folder, which starts empty. The folder is released when the
            // using scope ends.
            using var folder = new TempFolder();
            StorageHelper.Folder = folder.Path;

            var mainViewModel = new MainViewModel(new TestLog(), null);
            mainViewModel.AddAccount("someone@example.com");
            mainViewModel.AddAccount("+49 170 1234567");

            // This fresh view model stands for the restart. It can only list the two accounts if
            // AddAccount stored them.
            var accounts = new MainViewModel(new TestLog(), null).AccountsToCheck;
            Assert.Equal(new[] { "someone@example.com", "+49 170 1234567" }, accounts.Select(x => x.Email));
            Assert.Equal(new[] { AccountType.Email, AccountType.Telephone }, accounts.Select(x => x.AccountType));
        }
    }
}
