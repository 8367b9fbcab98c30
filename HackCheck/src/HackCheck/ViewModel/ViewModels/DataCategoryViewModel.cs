using AlbeLix.ViewModels;
using HackCheck.Model;
using System.Collections.Generic;

namespace HackCheck.ViewModel.ViewModels
{
    /// <summary>
    /// One category of the data that a breach exposed, with the breach database's names of that data.
    /// </summary>
    public class DataCategoryViewModel : BaseViewModel
    {
        private string _dataClassNames;

        public DataCategory Category { get; }

        public List<string> DataClasses { get; } = new List<string>();

        public string DataClassNames
        {
            get => _dataClassNames;
            private set => SetProperty(ref _dataClassNames, value);
        }

        public DataCategoryViewModel(DataCategory category)
        {
            Category = category;
        }

        public void UpdateDataClassNames()
        {
            DataClassNames = string.Join(", ", DataClasses);
        }
    }
}
