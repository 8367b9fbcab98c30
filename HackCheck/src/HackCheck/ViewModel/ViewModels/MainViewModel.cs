/*
 * Keeps the monitored accounts in two lists that must stay in step: the storage's EmailAddresses,
 * which StorageHelper writes out, and AccountsToCheck, which the view binds to, each entry
 * wrapping one stored MailModel. The constructor loads the storage once. AddAccount and
 * RemoveAccount change both lists and save at once, and SaveAccounts is also called from outside
 * after an ignore or resolve state changes. Most commands pass their parameter on to
 * HackCheckBaseViewModel, which switches screens, opens popups and runs scans.
 */
using AbLog.Commons.Interfaces;
using AlbeLix.Commands;
using AlbeLix.ViewModels;
using HackCheck.Model;
using HackCheck.Model.Storage;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace HackCheck.ViewModel.ViewModels
{
    /// <summary>
    /// The overview: the monitored accounts, loaded from and saved to the storage, and the commands
    /// of the overview screen.
    /// </summary>
    public class MainViewModel : BaseViewModel
    {
        private readonly IAbLog _log;
        private readonly HackCheckBaseViewModel _hackCheckBaseViewModel;
        private readonly EmailStorage _emailStorage;

        public ObservableCollection<MailViewModel> AccountsToCheck { get; }

        public ICommand ShowCreateAccountCommand { get; }

        public ICommand ShowDetailsCommand { get; }

        public ICommand RemoveAccountCommand { get; }

        public ICommand ScanAccountCommand { get; }

        public ICommand ScanAllCommand { get; }

        public ICommand ShowPasswordCheckCommand { get; }

        public ICommand ShowPasswordGeneratorCommand { get; }

        public MainViewModel(IAbLog log, HackCheckBaseViewModel hackCheckBaseViewModel)
        {
            _log = log;
            _hackCheckBaseViewModel = hackCheckBaseViewModel;

            // A storage without a list gets an empty one here, so that AddAccount and
            // RemoveAccount can use EmailAddresses without checks.
            _emailStorage = StorageHelper.Load<EmailStorage>();
            _emailStorage.EmailAddresses ??= new List<MailModel>();
            AccountsToCheck = new ObservableCollection<MailViewModel>(_emailStorage.EmailAddresses.Select(x => new MailViewModel(x)));

            ShowCreateAccountCommand = new RelayCommand(x => _hackCheckBaseViewModel.InternalPopupViewModel.ShowCreateAccount());
            // The account commands cast their parameter to MailViewModel; a parameter of another
            // type throws, while null is passed on as it is.
            ShowDetailsCommand = new RelayCommand(x => _hackCheckBaseViewModel.ShowDetails((MailViewModel)x));
            RemoveAccountCommand = new RelayCommand(x => RemoveAccount((MailViewModel)x));
            ScanAccountCommand = new RelayCommand(x => _hackCheckBaseViewModel.PerformOneTimeScanForAccount((MailViewModel)x));
            ScanAllCommand = new RelayCommand(x => _hackCheckBaseViewModel.PerformOneTimeScan());
            ShowPasswordCheckCommand = new RelayCommand(x => _hackCheckBaseViewModel.InternalPopupViewModel.ShowPasswordCheck());
            ShowPasswordGeneratorCommand = new RelayCommand(x => _hackCheckBaseViewModel.InternalPopupViewModel.ShowPasswordGenerator());
        }

        /// <summary>
        /// Adds the e-mail address or phone number as given, saves the accounts and starts its scan.
        /// </summary>
        public void AddAccount(string emailOrPhone)
        {
            var account = new MailViewModel(new MailModel(emailOrPhone));
            _emailStorage.EmailAddresses.Add(account.MailModel);
            AccountsToCheck.Add(account);
            SaveAccounts();
            _log?.Info("Account added");

            // The account is saved before its scan starts; without a base view model it is still
            // kept, only not scanned.
            _hackCheckBaseViewModel?.InitScanForAccount(account);
        }

        /// <summary>
        /// Writes the accounts with their ignore and resolve states to the storage.
        /// </summary>
        public void SaveAccounts()
        {
            StorageHelper.Save(_emailStorage);
        }

        private void RemoveAccount(MailViewModel account)
        {
            // The account's task is cancelled before the account leaves both lists, and the view
            // returns to the overview so that no screen keeps showing the removed account.
            _hackCheckBaseViewModel.CancelTaskByAccount(account);
            _emailStorage.EmailAddresses.Remove(account.MailModel);
            AccountsToCheck.Remove(account);
            SaveAccounts();
            _hackCheckBaseViewModel.ShowOverview();
        }
    }
}
