/*
 * Shows localized update notices on the GUI thread. Both methods look up a title and a message in
 * the application's resources and prefix the title with the program name. They insert the version
 * into the message when one is given. If either text is missing, only an error is logged and no
 * box appears. The manual variant asks Yes/No and opens the given url on Yes, while the other only
 * informs with an OK button.
 */
using AlbeLix.Helper;
using AbLog.Commons.Interfaces;
using System.Windows;

namespace MinoDor.Helper
{
    public class UpdateMessageHelper
    {
        public static void ShowManualUpdateAvailable(string programName, string url, string version = null, IAbLog logger = null)
        {
            ViewHelper.ExecuteOnGuiThread(() =>
            {
                // Without a running WPF Application there are no resources or windows, so nothing
                // is shown and nothing is logged.
                if (Application.Current == null) return;

                string message;
                string title = Application.Current.TryFindResource("MinoDor.DefaultDownloadUpdateManuallyHandler.Title") as string;

                // A missing title resource stays null, so the check below catches it as it does a
                // missing message.
                if (!string.IsNullOrWhiteSpace(title))
                    title = programName + " - " + title;

                if (string.IsNullOrWhiteSpace(version))
                {
                    message = Application.Current.TryFindResource("MinoDor.DefaultDownloadUpdateManuallyHandler.Text") as string;
                }
                else
                {
                    // This resource is a format string whose {0} receives version; for example,
                    // "Version {0} is ready" with "2.1" gives "Version 2.1 is ready".
                    message = Application.Current.TryFindResource("MinoDor.DefaultDownloadUpdateManuallyHandler.TextWithVersion") as string;

                    if (!string.IsNullOrWhiteSpace(message))
                        message = string.Format(message, version);
                }

                if (string.IsNullOrWhiteSpace(title) || string.IsNullOrWhiteSpace(message))
                {
                    logger?.Error("Error showing ManualUpdateAvailable message box. Could not find translations.");
                }
                else if (MessageBox.Show(Application.Current?.MainWindow, message, title, MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                {
                    InternetHelper.OpenUrl(url);
                }
            });
        }

        public static void ShowUpdateAvailable(string programName, string version = null, IAbLog logger = null)
        {
            ViewHelper.ExecuteOnGuiThread(() =>
            {
                if (Application.Current == null) return;

                string message;
                string title = Application.Current.TryFindResource("MinoDor.DefaultDownloadUpdateHandler.Title") as string;

                if (!string.IsNullOrWhiteSpace(title))
                    title = programName + " - " + title;

                if (string.IsNullOrWhiteSpace(version))
                {
                    message = Application.Current.TryFindResource("MinoDor.DefaultDownloadUpdateHandler.Text") as string;
                }
                else
                {
                    message = Application.Current.TryFindResource("MinoDor.DefaultDownloadUpdateHandler.TextWithVersion") as string;

                    if (!string.IsNullOrWhiteSpace(message))
                        message = string.Format(message, version);
                }

                if (string.IsNullOrWhiteSpace(title) || string.IsNullOrWhiteSpace(message))
                {
                    logger?.Error("Error showing UpdateAvailable message box. Could not find translations.");
                }
                else
                {
                    // Unlike the manual variant, this box has no owner window and its result is
                    // ignored.
                    MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            });
        }
    }
}
