using System.Windows;

namespace HackCheck.View.Windows
{
    /// <summary>
    /// The main window: the view that HackCheckBaseViewModel.SelectedView names and the in-window
    /// popups over it.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
