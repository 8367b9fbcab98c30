/*
 * Holds a translation key and a command for one combo box entry. Key returns the translated text
 * for the stored key. The keyed constructor subscribes to language changes so that bound views
 * re-read Key in the new language.
 */
using AlbeLix.ViewModels;
using System.Windows.Input;
using AbLanguage.Model;
using static MinoDor.AbstractApplication;

namespace HackCheck.ViewModel.ViewModels
{
    public class ComboBoxCommandItemViewModel : BaseViewModel
    {
        private string _key;
        private ICommand _command;

        public string Key
        {
            get => Language.GetTranslation(_key);
            set => SetProperty(ref _key, value);
        }

        public ICommand Command
        {
            get => _command;
            set => SetProperty(ref _command, value);
        }

        /// <summary>
        /// Instances made with this constructor are not subscribed to LanguageChanged, so their Key
        /// text is not refreshed when the language switches.
        /// </summary>
        public ComboBoxCommandItemViewModel()
        {
        }

        public ComboBoxCommandItemViewModel(string key, ICommand command)
        {
            Key = key;
            Command = command;
            Language.LanguageChanged += LanguageChanged;
        }

        private void LanguageChanged(LanguageMeta newLanguage)
        {
            InvokePropertyChanged(nameof(Key));
        }
    }
}
