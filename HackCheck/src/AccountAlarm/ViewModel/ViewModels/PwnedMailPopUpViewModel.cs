/*
 * View model for the breach notification balloon: it takes the tray icon from application
 * resources, builds one PwnedMailPopUp bound to itself, and shows or closes that balloon on the
 * icon. ClosePopUp also opens the overview view through a new MainWindowViewModel before closing.
 */
using AlbeLix.Commands;
using AlbeLix.ViewModels;
using AccountAlarm.View.Views.PopUp;
using Hardcodet.Wpf.TaskbarNotification;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace AccountAlarm.ViewModel.ViewModels
{
    public class PwnedMailPopUpViewModel : BaseViewModel
    {
        public TaskbarIcon NotifyIcon;
        private readonly PwnedMailPopUp _balloon;

        public PwnedMailPopUpViewModel()
        {
            NotifyIcon = (TaskbarIcon)Application.Current.FindResource("myNotifyIcon");
            // The balloon is created once and reused by each ShowView call, with this view model
            // as its DataContext.
            _balloon = new PwnedMailPopUp(this);
        }

        /// <summary>
        /// Closes the pop up.
        /// </summary>
        /// <value>
        /// The close pop up.
        /// </value>
        public ICommand ClosePopUp
        {
            get
            {
                return new RelayCommand(x =>
                {
                    MainWindowViewModel mainWindowViewModel = new MainWindowViewModel();
                    mainWindowViewModel.ShowView("Overview");
                    CloseView();
                });
            }
        }

        /// <summary>
        /// Closes the pop up no main window.
        /// </summary>
        /// <value>
        /// The close pop up no main window.
        /// </value>
        public ICommand ClosePopUpNoMainWindow
        {
            get
            {
                return new RelayCommand(x =>
                {
                    CloseView();
                });
            }
        }

        public void ShowView()
        {
            // Fades in and closes on its own after 4000 milliseconds.
            NotifyIcon.ShowCustomBalloon(_balloon, PopupAnimation.Fade, 4000);
        }

        public void CloseView()
        {
            // Closes whichever custom balloon the tray icon currently shows.
            NotifyIcon.CloseBalloon();
        }
    }
}
