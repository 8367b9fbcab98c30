using System.Windows.Controls;

namespace MinoDor.View.Controls.TrialScreen
{
    /// <summary>
    /// Interaction logic for TrialScreen.xaml, the content of the trial windows.
    /// </summary>
    public partial class TrialScreen : UserControl
    {
        /// <summary>
        /// Standard constructor.
        /// </summary>
        public TrialScreen()
        {
            // The hosting window sets the DataContext.
            InitializeComponent();
        }
    }
}
