using System.Windows.Controls;

namespace PrinoTia.Resources.Icons
{
    /// <summary>
    /// Interaction logic for ArrowIcon.xaml
    /// </summary>
    public partial class ArrowIcon : UserControl
    {
        /// <summary>
        /// Loads the icon markup defined in the matching XAML file.
        /// </summary>
        public ArrowIcon()
        {
            InitializeComponent();
        }
    }
}
