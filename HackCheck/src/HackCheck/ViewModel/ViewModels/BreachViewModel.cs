using AlbeLix.ViewModels;
using HackCheck.Helper;
using HackCheck.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace HackCheck.ViewModel.ViewModels
{
    /// <summary>
    /// One breach of an account, as the breach database describes it, with the user's ignore and
    /// resolve states.
    /// </summary>
    public class BreachViewModel : BaseViewModel
    {
        private bool _ignoreBreach;
        private bool _resolveBreach;
        private string _translatedDescription;
        private List<DataCategoryViewModel> _dataCategories;

        public string Title { get; set; }

        public string Domain { get; set; }

        public DateTime BreachDate { get; set; }

        /// <summary>
        /// HTML, as the breach database sends it.
        /// </summary>
        public string Description { get; set; }

        public string TranslatedDescription
        {
            get => _translatedDescription;
            set => SetProperty(ref _translatedDescription, value);
        }

        /// <summary>
        /// The breach database's names of the exposed data.
        /// </summary>
        public List<string> DataClasses { get; set; } = new List<string>();

        /// <summary>
        /// The data classes grouped by category; made when first read.
        /// </summary>
        public IEnumerable<DataCategoryViewModel> DataCategories => _dataCategories ??= DataCategoryHelper.RetrieveDataCategories(DataClasses).ToList();

        public bool IgnoreBreach
        {
            get => _ignoreBreach;
            set => SetProperty(ref _ignoreBreach, value);
        }

        public bool ResolveBreach
        {
            get => _resolveBreach;
            set => SetProperty(ref _resolveBreach, value);
        }

        /// <summary>
        /// Built from the title and the domain, the same in every run, because the accounts keep
        /// it to remember ignored and resolved breaches.
        /// </summary>
        public override int GetHashCode()
        {
            return GeneralHelper.GetStableHashCode(Title + "|" + Domain);
        }
    }
}
