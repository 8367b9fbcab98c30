using AbLog.Commons.Interfaces;
using AlbeLix.Commands;
using AlbeLix.ViewModels;
using System.Windows.Input;

namespace HackCheck.ViewModel.ViewModels
{
    /// <summary>
    /// The details screen of one account: its breaches, each of which the user may ignore or mark as
    /// resolved.
    /// </summary>
    public class AccountDetailsViewModel : BaseViewModel
    {
        private readonly IAbLog _log;
        private readonly HackCheckBaseViewModel _hackCheckBaseViewModel;
        private MailViewModel _account;

        public MailViewModel Account
        {
            get => _account;
            private set => SetProperty(ref _account, value);
        }

        /// <summary>
        /// Takes the breach as parameter and turns its ignore state over.
        /// </summary>
        public ICommand IgnoreBreachCommand { get; }

        /// <summary>
        /// Takes the breach as parameter and turns its resolve state over.
        /// </summary>
        public ICommand ResolveBreachCommand { get; }

        public ICommand ShowOverviewCommand { get; }

        public AccountDetailsViewModel(IAbLog log, HackCheckBaseViewModel hackCheckBaseViewModel)
        {
            _log = log;
            _hackCheckBaseViewModel = hackCheckBaseViewModel;

            IgnoreBreachCommand = new RelayCommand(x => IgnoreBreach((BreachViewModel)x));
            ResolveBreachCommand = new RelayCommand(x => ResolveBreach((BreachViewModel)x));
            ShowOverviewCommand = new RelayCommand(x => _hackCheckBaseViewModel.ShowOverview());
        }

        public void SetAccount(MailViewModel account)
        {
            Account = account;
        }

        private void IgnoreBreach(BreachViewModel breach)
        {
            Account.SetIgnored(breach, !breach.IgnoreBreach);
            _hackCheckBaseViewModel.MainViewModel.SaveAccounts();
            _log?.Info($"Breach ignored: {breach.IgnoreBreach}");
        }

        private void ResolveBreach(BreachViewModel breach)
        {
            Account.SetResolved(breach, !breach.ResolveBreach);
            _hackCheckBaseViewModel.MainViewModel.SaveAccounts();
            _log?.Info($"Breach resolved: {breach.ResolveBreach}");
        }
    }
}
