using System;
using System.Windows.Controls;
using AbNotification.Interface;
using HackCheck.ViewModel.ViewModels.Notifications;

namespace HackCheck.View.Views.Notifications
{
    /// <summary>
    /// The notification of a new breach. Its buttons clear it through the view model's commands.
    /// </summary>
    public partial class PwnedMailPopup : ICustomNotification
    {
        public PwnedMailPopup( PwnedMailPopupViewModel viewModel )
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        /// <summary>
        /// Returns the user control which is the content of this view. [Read only]
        /// </summary>
        public UserControl UserControl => this;

        /// <summary>
        /// Occurs if the view wants to be closed.
        /// </summary>
        public event EventHandler Close;
    }
}
