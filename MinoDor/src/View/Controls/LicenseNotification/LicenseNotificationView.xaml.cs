using System;
using System.Windows;
using System.Windows.Controls;
using AbNotification.Interface;

namespace MinoDor.View.Controls.LicenseNotification
{
    /// <summary>
    /// Interaction logic for LicenseNotificationView.xaml
    /// </summary>
    public partial class LicenseNotificationView : ICustomNotification
    {
        /// <summary>
        /// Public standard constructor.
        /// </summary>
        public LicenseNotificationView()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The click is forwarded as a close request to the host of this notification through
            // ICustomNotification.
            Close.Invoke(sender, e);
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
