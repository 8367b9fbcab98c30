using AccountAlarm.Common.Model;
using AccountAlarm.EmailScanner;

namespace AccountAlarm.Helper
{
    public class ScanHelper
    {
        /// <summary>
        /// Clears every entry's DownloadDone flag and saves that state before the scanner rechecks
        /// the whole list.
        /// </summary>
        public static void Rescan()
        {
            // Locked as the main screen adds and removes entries of the same list on the UI thread.
            lock (App.Settings.UserMails)
            {
                foreach (MailCheckModel entry in App.Settings.UserMails)
                {
                    entry.DownloadDone = false;
                }
            }
            App.Settings.Save();
            Scanner.Instance.CheckAllMails(MinoDor.AbstractApplication.Log, App.Settings.UserMails);
        }
    }
}
