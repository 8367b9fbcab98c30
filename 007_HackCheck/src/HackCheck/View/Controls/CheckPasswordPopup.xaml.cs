using System.Windows.Controls;

namespace HackCheck.View.Controls
{
    public partial class CheckPasswordPopup : UserControl
    {
        public CheckPasswordPopup()
        {
            InitializeComponent();
        }
    }
}
