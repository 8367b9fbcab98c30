// Stand-in for the maker's AbBugReporter library (not available). There is no bug report service: the
// report is shown in a message box and nothing is sent.
using AbLog.Commons.Interfaces;
using AlbeLix.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace AbBugReporter
{
    public static class BugReporter
    {
        public static BugReport CreateBugReport(AppInformation appInformation, Exception exception, IEnumerable<string> logItems, string email, string userId, string languageName)
        {
            var text = new StringBuilder();
            text.AppendLine($"{appInformation?.Title} {appInformation?.Version.ToString(CultureInfo.InvariantCulture)}, {DateTime.Now:yyyy-MM-dd HH:mm:ss}");
            text.AppendLine($"User: {email} ({userId}), language: {languageName}");
            text.AppendLine(exception?.ToString());
            if (logItems != null)
            {
                text.AppendLine("Log:");
                foreach (var item in logItems)
                    text.AppendLine(item);
            }

            return new BugReport(text.ToString());
        }

        /// <summary>
        /// Shows the report. Nothing is sent, so there is no system information to add and no choice to offer:
        /// includeSystemInfo and canChoose are not used.
        /// </summary>
        public static Task ShowBugReporterPopup(BugReport report, IAbLog log, bool includeSystemInfo, bool canChoose)
        {
            log?.Info("Bug report shown; it is not sent");

            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null)
            {
                MessageBox.Show(report.Text, "Bug report", MessageBoxButton.OK, MessageBoxImage.Error);
                return Task.CompletedTask;
            }

            return dispatcher.InvokeAsync(() => MessageBox.Show(report.Text, "Bug report", MessageBoxButton.OK, MessageBoxImage.Error)).Task;
        }
    }
}
