using System.Windows.Controls;

namespace PrinoTia.Resources.Icons
{
    /// <summary>
    /// Interaction logic for warnung.xaml
    /// </summary>
    public partial class warnung : UserControl
    {
        /// <summary>
        /// Loads the icon markup defined in the matching XAML file.
        /// </summary>
        public warnung()
        {
            InitializeComponent();
        }
    }
}
