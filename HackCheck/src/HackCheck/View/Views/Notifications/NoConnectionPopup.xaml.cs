using System;
using System.Windows.Controls;
using AbNotification.Interface;
using HackCheck.ViewModel.ViewModels.Notifications;

namespace HackCheck.View.Views.Notifications
{
    /// <summary>
    /// The notification that the breach database can't be reached.
    /// </summary>
    public partial class NoConnectionPopup : ICustomNotification
    {
        public NoConnectionPopup( NoConnectionViewModel viewModel )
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
