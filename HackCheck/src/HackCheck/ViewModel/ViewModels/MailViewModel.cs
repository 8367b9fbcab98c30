using AlbeLix.ViewModels;
using HackCheck.Helper;
using HackCheck.Model;
using System.Collections.Generic;

namespace HackCheck.ViewModel.ViewModels
{
    /// <summary>
    /// One monitored account (an e-mail address or a phone number): its stored ignore and resolve
    /// states and the breaches found for it.
    /// </summary>
    public class MailViewModel : BaseViewModel
    {
        private List<BreachViewModel> _breaches = new List<BreachViewModel>();

        public MailModel MailModel { get; }

        public string Email => MailModel.Email;

        public AccountType AccountType => GeneralHelper.IsEmailOrTelephoneNumber(Email);

        public IEnumerable<int> IgnoredBreaches => MailModel.IgnoredBreaches;

        public IEnumerable<int> ResolvedBreaches => MailModel.ResolvedBreaches;

        /// <summary>
        /// Replaced as a whole when it changes, so that bindings to it see the change.
        /// </summary>
        public List<BreachViewModel> Breaches
        {
            get => _breaches;
            set => SetProperty(ref _breaches, value);
        }

        public MailViewModel(MailModel mailModel)
        {
            MailModel = mailModel;
        }

        public void AddBreach(BreachViewModel breach)
        {
            Breaches = new List<BreachViewModel>(Breaches) { breach };
        }

        /// <summary>
        /// Sets the breach's ignore state and keeps it in the account's stored list.
        /// </summary>
        public void SetIgnored(BreachViewModel breach, bool ignore)
        {
            breach.IgnoreBreach = ignore;
            if (ignore)
                MailModel.AddBreachIgnore(breach.GetHashCode());
            else
                MailModel.RemoveBreachIgnore(breach.GetHashCode());
        }

        /// <summary>
        /// Sets the breach's resolve state and keeps it in the account's stored list.
        /// </summary>
        public void SetResolved(BreachViewModel breach, bool resolve)
        {
            breach.ResolveBreach = resolve;
            if (resolve)
                MailModel.AddBreachResolve(breach.GetHashCode());
            else
                MailModel.RemoveBreachResolve(breach.GetHashCode());
        }
    }
}
