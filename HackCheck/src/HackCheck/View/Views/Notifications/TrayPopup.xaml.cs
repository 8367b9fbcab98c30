using HackCheck.ViewModel.ViewModels.Notifications;

namespace HackCheck.View.Views.Notifications
{
    /// <summary>
    /// The popup of the tray icon; "Show alarms" brings the main window back.
    /// </summary>
    public partial class TrayPopup
    {
        public TrayPopup( TrayPopupViewModel viewModel )
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
