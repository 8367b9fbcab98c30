// Stand-in for the maker's AbNotification library (not available). It shows one notification at a time in
// a small topmost window at the bottom right of the work area.
using AbNotification.Interface;
using System;
using System.Windows;
using System.Windows.Threading;

namespace AbNotification
{
    public class NotificationManager
    {
        private Window _window;
        private ICustomNotification _notification;
        private DispatcherTimer _timer;

        /// <summary>
        /// Shows the notification until it closes itself.
        /// </summary>
        public void AddNotification(ICustomNotification notification)
        {
            AddNotification(notification, 0, 0);
        }

        /// <summary>
        /// Shows the notification in place of the current one. It closes after durationMs (0: when it closes itself),
        /// horizontalOffset pixels left of the work area's right edge.
        /// </summary>
        public void AddNotification(ICustomNotification notification, int durationMs, int horizontalOffset)
        {
            ClearCurrentNotification();

            _notification = notification;
            _notification.Close += Notification_Close;
            _window = new Window
            {
                Content = notification.UserControl,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                ShowActivated = false,
                Topmost = true
            };
            _window.Loaded += (sender, e) =>
            {
                var window = (Window)sender;
                var workArea = SystemParameters.WorkArea;
                window.Left = workArea.Right - window.ActualWidth - horizontalOffset;
                window.Top = workArea.Bottom - window.ActualHeight;
            };

            if (durationMs > 0)
            {
                _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(durationMs) };
                _timer.Tick += (sender, e) => ClearCurrentNotification();
                _timer.Start();
            }

            _window.Show();
        }

        /// <summary>
        /// Closes the notification shown, if any; its view may be shown again.
        /// </summary>
        public void ClearCurrentNotification()
        {
            _timer?.Stop();
            _timer = null;

            if (_notification != null)
                _notification.Close -= Notification_Close;
            _notification = null;

            if (_window != null)
            {
                _window.Content = null;
                _window.Close();
            }
            _window = null;
        }

        private void Notification_Close(object sender, EventArgs e)
        {
            ClearCurrentNotification();
        }
    }
}
