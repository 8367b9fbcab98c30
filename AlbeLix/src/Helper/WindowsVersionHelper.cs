using System;

namespace AlbeLix.Helper
{
    /// <summary>
    /// Windows versions, oldest first, so that they can be compared.
    /// </summary>
    public enum WindowsVersion
    {
        /// <summary>
        /// Windows 7 and every version before Windows 10.
        /// </summary>
        Windows7,
        Windows10
    }

    public static class WindowsVersionHelper
    {
        public static WindowsVersion Version => Environment.OSVersion.Version.Major >= 10 ? WindowsVersion.Windows10 : WindowsVersion.Windows7;
    }
}
