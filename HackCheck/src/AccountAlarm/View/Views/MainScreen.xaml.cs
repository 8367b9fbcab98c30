/*
 * Loads the radar animation from the Assets folder beside the running assembly, starts it, and
 * binds the screen to a new MainScreenViewModel.
 */
using System.IO;
using System.Reflection;
using LottieWPF;

namespace AccountAlarm.View.Views
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Shapes;
    using AccountAlarm.ViewModel.ViewModels;

    /// <summary>
    /// Interaction logic for MainScreen.xaml
    /// </summary>
    public partial class MainScreen : System.Windows.Controls.UserControl
    {
        public MainScreen()
        {
            InitializeComponent();
            // CodeBase is a file URI whose path is escaped, so spaces arrive as %20 and are
            // unescaped before the directory is taken.
            UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            string path = Path.Combine(Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path)), "Assets\\radar.json");

            LottieAnimationView.FileName = path;

            LottieAnimationView.PlayAnimation();

            DataContext = new MainScreenViewModel();
        }
    }
}
