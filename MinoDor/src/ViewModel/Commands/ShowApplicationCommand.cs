using System.Windows;
using AlbeLix.Commands;

namespace MinoDor.ViewModel.Commands
{
    /// <summary>
    /// Brings the main window of the running instance to the front; run when a second instance is
    /// started.
    /// </summary>
    public class ShowApplicationCommand : RelayCommand
    {
        /// <summary>
        /// Standard constructor.
        /// </summary>
        public ShowApplicationCommand() : base(ShowMainWindow)
        {
        }

        private static void ShowMainWindow(object obj)
        {
            var window = Application.Current?.MainWindow;
            if (window == null)
            {
                return;
            }

            window.Show();
            if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }
            window.Activate();
        }
    }
}
