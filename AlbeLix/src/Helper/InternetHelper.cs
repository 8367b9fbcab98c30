using System.Diagnostics;

namespace AlbeLix.Helper
{
    /// <summary>
    /// Opens addresses in the user's default browser.
    /// </summary>
    public static class InternetHelper
    {
        public static void OpenUrl(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
    }
}
