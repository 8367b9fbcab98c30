/*
 * Code-behind of the dev view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace HackCheck.View.Views
{
    public partial class DevView : UserControl
    {
        public DevView()
        {
            InitializeComponent();
        }
    }
}
