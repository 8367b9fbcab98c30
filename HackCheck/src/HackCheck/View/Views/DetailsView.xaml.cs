/*
 * Code-behind of the details view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace HackCheck.View.Views
{
    public partial class DetailsView : UserControl
    {
        public DetailsView()
        {
            InitializeComponent();
        }
    }
}
