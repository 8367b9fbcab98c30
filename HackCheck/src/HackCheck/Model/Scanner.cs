using AbLog.Commons.Interfaces;
using AlbeLix.Helper;
using HackCheck.Helper;
using HackCheck.Model.HaveIBeenPwned;
using HackCheck.Model.Storage;
using HackCheck.View.Views.Notifications;
using HackCheck.ViewModel.ViewModels;
using HackCheck.ViewModel.ViewModels.Notifications;
using MinoDor;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace HackCheck.Model
{
    /// <summary>
    /// Checks the accounts of the MainViewModel against the breach database, keeps what it finds
    /// and tells the user about new breaches. The scan loop of an account is cancelled by its e-mail.
    /// </summary>
    public class Scanner
    {
        /// <summary>
        /// The wait between two scans of an account in its scan loop.
        /// </summary>
        private static readonly TimeSpan _scanInterval = TimeSpan.FromHours(1);

        private static readonly object _storageLock = new object();

        private readonly IAbLog _log;
        private readonly MainViewModel _mainViewModel;
        private readonly ConcurrentDictionary<string, CancellationTokenSource> _scanLoops = new ConcurrentDictionary<string, CancellationTokenSource>(StringComparer.OrdinalIgnoreCase);
        private PwnedMailPopupViewModel _pwnedMailPopupViewModel;

        /// <summary>
        /// The edition (isLanvenex) does not change how an account is scanned.
        /// </summary>
        public Scanner(IAbLog log, MainViewModel mainViewModel, bool isLanvenex)
        {
            _log = log;
            _mainViewModel = mainViewModel;
        }

        /// <summary>
        /// Starts the scan loop of every account; ends when all loops are cancelled.
        /// </summary>
        public async Task StartScanning()
        {
            await Task.WhenAll(_mainViewModel.AccountsToCheck.ToList().Select(account => InitializeScanLoopForAccount(_log, account, false)));
        }

        /// <summary>
        /// Scans every account once, one after the other.
        /// </summary>
        public async Task StartOneTimeScan()
        {
            foreach (var account in _mainViewModel.AccountsToCheck.ToList())
            {
                await InitializeOneTimeScanForAccount(_log, account, true);
            }
        }

        /// <summary>
        /// Scans the account now and then once every interval until CancelTaskByMail is called for
        /// it. A loop already running for the account is cancelled.
        /// </summary>
        public async Task InitializeScanLoopForAccount(IAbLog log, MailViewModel mailViewModel, bool forceNotification)
        {
            var source = new CancellationTokenSource();
            _scanLoops.AddOrUpdate(mailViewModel.Email, source, (email, running) =>
            {
                running.Cancel();
                return source;
            });

            try
            {
                while (!source.IsCancellationRequested)
                {
                    await InitializeOneTimeScanForAccount(log, mailViewModel, forceNotification);
                    await Task.Delay(_scanInterval, source.Token);
                }
            }
            catch (TaskCanceledException)
            {
                log?.Info($"Scan loop ended ({mailViewModel.Email})");
            }
        }

        /// <summary>
        /// Scans the account once. A new breach is told by the popup (forceNotification shows it
        /// even when the user turned the notifications off); a database that can't be reached by
        /// the no-connection notification.
        /// </summary>
        public async Task InitializeOneTimeScanForAccount(IAbLog log, MailViewModel mailViewModel, bool forceNotification)
        {
            List<HaveIBeenPwnedDtoV2> newBreaches;
            try
            {
                newBreaches = await ScanAccount(mailViewModel);
                await RecordNewestGlobalBreach();
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                log?.Error($"The breach database can't be reached ({mailViewModel.Email})", e);
                ShowNoConnection();
                return;
            }

            RecordLastScan();
            if (newBreaches.Any())
            {
                log?.Info($"{newBreaches.Count} new breaches ({mailViewModel.Email})");
                ShowNewBreach(forceNotification);
            }
        }

        /// <summary>
        /// Asks the breach database for the breaches of the account, keeps them in the breach
        /// storage and shows them in the account's view model. Returns the breaches that the
        /// storage did not hold before.
        /// </summary>
        public async Task<List<HaveIBeenPwnedDtoV2>> ScanAccount(MailViewModel mailViewModel)
        {
            // The database takes a phone number as [country code][number], digits only.
            var account = mailViewModel.AccountType == AccountType.Telephone ? mailViewModel.Email.RemoveNonNumeric() : mailViewModel.Email;
            var breaches = await HaveIBeenPwnedApi.GetBreachesForAccount(account);

            List<HaveIBeenPwnedDtoV2> newBreaches;
            lock (_storageLock)
            {
                // The storage keeps every breach found for any account; one it doesn't hold is new.
                var storage = StorageHelper.Load<BreachStorage>();
                newBreaches = breaches.Where(breach => storage.Breaches.All(kept => kept.Name != breach.Name)).ToList();
                storage.Breaches.AddRange(newBreaches);
                StorageHelper.Save(storage);
            }

            var breachViewModels = breaches.Select(breach => new BreachViewModel
            {
                Title = breach.Title,
                Domain = breach.Domain,
                BreachDate = breach.BreachDate,
                Description = breach.Description,
                DataClasses = breach.DataClasses
            }).ToList();
            GeneralHelper.TransferIgnoreValues(breachViewModels, mailViewModel);
            GeneralHelper.TransferResolvedValues(breachViewModels, mailViewModel);
            mailViewModel.Breaches = breachViewModels;
            GeneralHelper.TranslateBreaches(_log, breachViewModels, mailViewModel);
            return newBreaches;
        }

        public void CancelTaskByMail(string email)
        {
            if (_scanLoops.TryRemove(email, out var source))
            {
                source.Cancel();
            }
        }

        /// <summary>
        /// Keeps the database's breaches and the newest of them in the global storage.
        /// </summary>
        private static async Task RecordNewestGlobalBreach()
        {
            var breaches = await HaveIBeenPwnedApi.GetAllBreaches();
            var newest = breaches.OrderByDescending(breach => breach.BreachDate).FirstOrDefault();
            if (newest == null)
            {
                return;
            }

            lock (_storageLock)
            {
                StorageHelper.Save(new GlobalStorage
                {
                    LastGlobalBreaches = breaches,
                    LastBreachDate = newest.BreachDate,
                    LastBreachTitle = newest.Title
                });
            }
        }

        private static void RecordLastScan()
        {
            lock (App.Settings)
            {
                App.Settings.LastScan = DateTime.Now;
                App.Settings.Save();
            }
        }

        private void ShowNewBreach(bool force)
        {
            // The popup's view is made on the thread of the user interface.
            ViewHelper.ExecuteOnGuiThread(() => _pwnedMailPopupViewModel ??= new PwnedMailPopupViewModel());
            _pwnedMailPopupViewModel.ShowView(force);
        }

        private static void ShowNoConnection()
        {
            ViewHelper.ExecuteOnGuiThread(() =>
            {
                AbstractApplication.NotificationManager.AddNotification(new NoConnectionPopup(new NoConnectionViewModel()), Constants.DefaultNotificationDuration, 0);
            });
        }
    }
}
