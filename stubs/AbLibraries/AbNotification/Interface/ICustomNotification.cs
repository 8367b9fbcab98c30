// Stand-in for the maker's AbNotification library (not available): a view that the notification manager shows.
using System;
using System.Windows.Controls;

namespace AbNotification.Interface
{
    public interface ICustomNotification
    {
        /// <summary>
        /// The content of the notification.
        /// </summary>
        UserControl UserControl { get; }

        /// <summary>
        /// Occurs if the view wants to be closed.
        /// </summary>
        event EventHandler Close;
    }
}
