/*
 * Code-behind for a user control with no logic of its own; its constructor only loads the XAML
 * layout.
 */
using System.Windows;
using System.Windows.Media.Animation;

namespace AccountAlarm.View.Controls
{
    using System.Windows.Controls;
    /// <summary>
    /// Interaction logic for DasPlus.xaml
    /// </summary>
    public partial class DasPlus : UserControl
    {
        public DasPlus()
        {
            InitializeComponent();
        }
    }
}
