/*
 * Builds the program's folder paths from AppInformation. Everything lives under the user's local
 * application data folder: first a company folder, then the program's folder, which holds
 * settings.json. The launcher folder sits next to the program folder inside the company folder.
 * Only GetAbLauncherPath touches the disk.
 */
using AbLog.Commons.Interfaces;
using AlbeLix.Models;
using System;
using System.IO;

namespace AlbeLix.Helper
{
    /// <summary>
    /// The folders where the program and its company keep their files.
    /// </summary>
    public static class ApplicationPathHelper
    {
        private const string AbLauncherFolderName = "AbLauncher";
        private const string SettingsFileName = "settings.json";

        public static string GetApplicationPath()
        {
            return AppContext.BaseDirectory;
        }

        public static string GetCompanyLocalAppDataPath(string companyName)
        {
            // A null company name becomes an empty segment, so the result falls back to the local
            // application data folder itself.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), companyName ?? string.Empty);
        }

        public static string GetApplicationLocalAppDataPath(AppInformation appInformation)
        {
            // A null AppName is not replaced the way the company name is, so Path.Combine throws
            // ArgumentNullException.
            return Path.Combine(GetCompanyLocalAppDataPath(appInformation.CompanyName), appInformation.AppName);
        }

        public static string GetApplicationJsonSettingsPath(AppInformation appInformation)
        {
            // For CompanyName "Obrotia" and AppName "HackCheck" this gives
            // <LocalAppData>\Obrotia\HackCheck\settings.json.
            return Path.Combine(GetApplicationLocalAppDataPath(appInformation), SettingsFileName);
        }

        /// <summary>
        /// The folder of the company's launcher, or null when the launcher isn't installed and create is false.
        /// </summary>
        public static string GetAbLauncherPath(AppInformation appInformation, bool create, IAbLog log = null)
        {
            var path = Path.Combine(GetCompanyLocalAppDataPath(appInformation.CompanyName), AbLauncherFolderName);
            // An existing folder is returned even when create is false.
            if (Directory.Exists(path))
                return path;

            if (!create)
                return null;

            try
            {
                // If creation fails, the error goes to the log when one is given, and the method
                // returns null instead of throwing, so callers must handle null in both branches.
                Directory.CreateDirectory(path);
                return path;
            }
            catch (Exception e)
            {
                log?.Error("Could not create the launcher folder", e);
                return null;
            }
        }
    }
}
