using System.Windows;
using AccountAlarm.ViewModel.ViewModels;

namespace AccountAlarm.View.Views.PopUp
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for PwnedMailPopUp.xaml
    /// </summary>
    public partial class PwnedMailPopUp : UserControl
    {
        /// <summary>
        /// The property
        /// </summary>
        public static readonly DependencyProperty BalloonTextProperty =
            DependencyProperty.Register("BalloonText", typeof(string), typeof(PwnedMailPopUp), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// Gets or sets the balloon text.
        /// </summary>
        /// <value>
        /// The balloon text.
        /// </value>
        public string BalloonText
        {
            // Backed by a dependency property whose default is an empty string, so reading it
            // before any set never returns null.
            get { return (string)GetValue(BalloonTextProperty); }
            set { SetValue(BalloonTextProperty, value); }
        }

        public PwnedMailPopUp()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Used by PwnedMailPopUpViewModel so the balloon binds to the view model that creates and
        /// shows it.
        /// </summary>
        public PwnedMailPopUp(PwnedMailPopUpViewModel pwnedMailPopUpViewModel)
        {
            InitializeComponent();
            DataContext = pwnedMailPopUpViewModel;
        }
    }
}
