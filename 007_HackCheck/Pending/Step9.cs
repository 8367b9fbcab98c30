// Until step 9: the types of the breach scan that HackCheck's code calls and step 9 writes (Scanner,
// HaveIBeenPwnedApi and its two DTOs), declared empty so that the program builds and starts without
// the scan. Step 9 deletes this file.
using AbLog.Commons.Interfaces;
using HackCheck.ViewModel.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace HackCheck.Model.HaveIBeenPwned
{
    public class HaveIBeenPwnedDto
    {
        public bool IgnoreEntry { get; set; }
    }

    public class HaveIBeenPwnedDtoV2
    {
    }

    public static class HaveIBeenPwnedApi
    {
        public static IEnumerable<string> GetPasswordsForHash(string hashPrefix)
        {
            throw new NotSupportedException("The breach database client comes with step 9.");
        }
    }
}

namespace HackCheck.ViewModel.ViewModels
{
    public class Scanner
    {
        public Scanner(IAbLog log, MainViewModel mainViewModel, bool isLanvenex)
        { }

        public Task StartScanning() => Task.CompletedTask;

        public Task StartOneTimeScan() => Task.CompletedTask;

        public Task InitializeScanLoopForAccount(IAbLog log, MailViewModel mailViewModel, bool force) => Task.CompletedTask;

        public Task InitializeOneTimeScanForAccount(IAbLog log, MailViewModel mailViewModel, bool force) => Task.CompletedTask;

        public void CancelTaskByMail(string email)
        { }
    }
}
