using System.Windows.Controls;

namespace PrinoTia.Resources.Icons
{
    /// <summary>
    /// Interaction logic for SadEmoji.xaml
    /// </summary>
    public partial class SadEmoji : UserControl
    {
        /// <summary>
        /// Loads the icon markup defined in the matching XAML file.
        /// </summary>
        public SadEmoji()
        {
            InitializeComponent();
        }
    }
}
