using AbLog.Commons.Interfaces;
using AlbeLix.Commands;
using AlbeLix.ViewModels;
using HackCheck.Printing;
using Microsoft.Win32;
using System;
using System.Linq;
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

        /// <summary>
        /// Export and print take the account's breaches as a report; a report without breaches has
        /// no page, so they need at least one.
        /// </summary>
        public ICommand ExportToXpsCommand { get; }

        public ICommand ExportToPdfCommand { get; }

        public ICommand PrintCommand { get; }

        public AccountDetailsViewModel(IAbLog log, HackCheckBaseViewModel hackCheckBaseViewModel)
        {
            _log = log;
            _hackCheckBaseViewModel = hackCheckBaseViewModel;

            IgnoreBreachCommand = new RelayCommand(x => IgnoreBreach((BreachViewModel)x));
            ResolveBreachCommand = new RelayCommand(x => ResolveBreach((BreachViewModel)x));
            ShowOverviewCommand = new RelayCommand(x => _hackCheckBaseViewModel.ShowOverview());
            ExportToXpsCommand = new RelayCommand(x => ExportReport("XPS (*.xps)|*.xps", ".xps", file => ReportManager.ExportBreachesToXps(Account, file)), x => HasBreaches());
            ExportToPdfCommand = new RelayCommand(x => ExportReport("PDF (*.pdf)|*.pdf", ".pdf", file => ReportManager.ExportBreachesToPdf(Account, file)), x => HasBreaches());
            PrintCommand = new RelayCommand(x => ReportManager.PrintBreaches(Account), x => HasBreaches());
        }

        public void SetAccount(MailViewModel account)
        {
            Account = account;
        }

        private bool HasBreaches() => Account != null && Account.Breaches.Any();

        /// <summary>
        /// Asks where to save the report and writes it there with export.
        /// </summary>
        private void ExportReport(string filter, string extension, Func<string, string> export)
        {
            var dialog = new SaveFileDialog { Filter = filter, DefaultExt = extension, FileName = Account.Email + extension };
            if (dialog.ShowDialog() == true)
            {
                _log?.Info($"Report saved to {export(dialog.FileName)}");
            }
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
