/*
 * Code-behind for the tray popup control; its constructor only loads the XAML layout, with no
 * further logic.
 */
using System.Windows;
using System.Windows.Controls;
using AccountAlarm.ViewModel.ViewModels;

namespace AccountAlarm.View.Controls
{
    /// <summary>
    /// Interaction logic for TrayPopup.xaml
    /// </summary>
    public partial class TrayPopup : UserControl
    {
        public TrayPopup()
        {
            InitializeComponent();
        }
    }
}
