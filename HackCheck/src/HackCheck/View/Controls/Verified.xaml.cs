/*
 * Code-behind for a XAML user control; its constructor only loads the markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace HackCheck.View.Controls
{
    public partial class Verified : UserControl
    {
        public Verified()
        {
            InitializeComponent();
        }
    }
}
