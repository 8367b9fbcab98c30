/*
 * Update settings panel that only loads its markup. No data context is set here, so what it shows
 * depends on the markup and hosting view.
 */
using System.Windows;
using System.Windows.Controls;
using AlbeLix.Commands;
using MinoDor.Helper;
using MinoDor.ViewModel.ViewModels;

namespace MinoDor.View.Controls.Settings
{
    /// <summary>
    /// Interaktionslogik für UpdateSettingsControl.xaml
    /// </summary>
    public partial class UpdateSettingsControl : UserControl
    {
        /// <summary>
        /// Standard constructor.
        /// </summary>
        public UpdateSettingsControl()
        {
            InitializeComponent();
        }
    }
}
