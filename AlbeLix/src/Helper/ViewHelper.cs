using System;
using System.Windows;

namespace AlbeLix.Helper
{
    /// <summary>
    /// Runs code on the thread of the WPF application's user interface.
    /// </summary>
    public static class ViewHelper
    {
        /// <summary>
        /// Runs the action at once when called on the user interface thread or when there is no application.
        /// </summary>
        public static void ExecuteOnGuiThread(Action action)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
                action();
            else
                dispatcher.Invoke(action);
        }
    }
}
