/*
 * Code-behind of the settings view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace HackCheck.View.Views
{
    public partial class SettingsView : UserControl
    {
        public SettingsView()
        {
            InitializeComponent();
        }
    }
}
