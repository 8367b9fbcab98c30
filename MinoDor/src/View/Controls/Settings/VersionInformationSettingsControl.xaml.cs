/*
 * Version information settings panel. The code-behind only calls InitializeComponent, leaving the
 * data context and every displayed value to the markup and the hosting view.
 */
using System.Windows;
using System.Windows.Controls;
using AlbeLix.Commands;
using MinoDor.Helper;
using MinoDor.ViewModel.ViewModels;

namespace MinoDor.View.Controls.Settings
{
    /// <summary>
    /// Interaktionslogik für VersionInformationSettingsControl.xaml
    /// </summary>
    public partial class VersionInformationSettingsControl : UserControl
    {
        /// <summary>
        /// Standard constructor.
        /// </summary>
        public VersionInformationSettingsControl()
        {
            InitializeComponent();
        }
    }
}
