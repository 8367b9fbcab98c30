/*
 * Code-behind of the overview view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace HackCheck.View.Views
{
    public partial class OverviewView : UserControl
    {
        public OverviewView()
        {
            InitializeComponent();
        }
    }
}
