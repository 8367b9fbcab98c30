// Stand-in for the maker's AbNotification library (not available): the base of a notification's view model.
using AlbeLix.ViewModels;

namespace AbNotification.ViewModel.ViewModels
{
    public abstract class NotificationViewModel : BaseViewModel
    {
        private string _title;
        private bool _isCloseButtonVisible;

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public bool IsCloseButtonVisible
        {
            get => _isCloseButtonVisible;
            set => SetProperty(ref _isCloseButtonVisible, value);
        }
    }
}
