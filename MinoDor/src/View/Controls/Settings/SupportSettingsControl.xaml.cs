/*
 * Support settings panel. Its code only loads the markup through InitializeComponent and sets no
 * data context, so content and bindings come from markup and host.
 */
using System.Windows;
using System.Windows.Controls;
using AlbeLix.Commands;
using MinoDor.Helper;
using MinoDor.ViewModel.ViewModels;

namespace MinoDor.View.Controls.Settings
{
    /// <summary>
    /// Interaktionslogik für SupportSettingsControl.xaml
    /// </summary>
    public partial class SupportSettingsControl : UserControl
    {
        /// <summary>
        /// Standard constructor.
        /// </summary>
        public SupportSettingsControl()
        {
            InitializeComponent();
        }
    }
}
