using System.Windows;
using System.Windows.Controls;
using AlbeLix.Commands;
using MinoDor.Helper;
using MinoDor.Model.LicenseScreen;
using MinoDor.ViewModel.ViewModels;

namespace MinoDor.View.Controls.LicenseScreen
{
    /// <summary>
    /// Interaktionslogik für LicenseScreen.xaml
    /// </summary>
    public partial class LicenseScreen : UserControl
    {
        /// <summary>
        /// Standard constructor.
        /// </summary>
        public LicenseScreen()
        {
            // This loads the screen's texts and buttons from its markup. The hosting window sets the
            // DataContext.
            InitializeComponent();
        }
    }
}
