/*
 * Code-behind of the first-account view; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace HackCheck.View.Views
{
    public partial class CreateFirstAccountView : UserControl
    {
        public CreateFirstAccountView()
        {
            InitializeComponent();
        }
    }
}
