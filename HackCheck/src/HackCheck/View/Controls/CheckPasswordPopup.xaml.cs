/*
 * Copies the visible text box into the hidden password box, and passes the hidden box's password
 * to the InternalPopupViewModel in the DataContext.
 */
using HackCheck.ViewModel.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace HackCheck.View.Controls
{
    public partial class CheckPasswordPopup : UserControl
    {
        public CheckPasswordPopup()
        {
            InitializeComponent();
        }

        private void PasswordTextBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Does nothing without that view model, and a password equal to the view model's is
            // not written again.
            if (DataContext is InternalPopupViewModel viewModel && viewModel.Password != PasswordTextBox.Password)
                viewModel.Password = PasswordTextBox.Password;
        }

        private void VisiblePasswordTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Comparing first leaves the hidden box untouched when both already match.
            if (PasswordTextBox.Password != VisiblePasswordTextBox.Text)
                PasswordTextBox.Password = VisiblePasswordTextBox.Text;
        }
    }
}
