/*
 * Holds the application's persisted settings, extending BaseSettings with flags, scan and trial
 * dates, an identifier and password generator options; Load returns them typed as AppSettings by
 * passing that type to the generic base loader.
 */
using AlbeLix.Models;
using HackCheck.Model.HaveIBeenPwned;
using HackCheck.Model.Password;
using HackCheck.Model.Storage;
using System;
using System.Collections.Generic;

namespace HackCheck.Model
{
    public class AppSettings : BaseSettings
    {
        /// <summary>
        /// Defaults to true, so a settings object created without a stored value shows the start
        /// notification.
        /// </summary>
        public bool ShowStartNotification { get; set; } = true;

        public AppSettings(string path) : base(path)
        { }

        public AppSettings() : base()
        { }

        /// <summary>
        /// Declared with new to hide a static Load of the same name on BaseSettings; this one fixes
        /// the generic type argument to AppSettings.
        /// </summary>
        public static new AppSettings Load(string filePath)
        {
            return BaseSettings.Load<AppSettings>(filePath);
        }
        public DateTime LastScan { get; set; }
        public bool AddToAutoStart { get; set; }
        public string ID { get; set; }
        public bool AddToAutoStartChangedFirstTime { get; set; }
        public bool MovedUserMails { get; set; }
        public DateTime LastTrialScreenShownDate { get; set; }
        public bool LanvenexRegDone { get; set; }
        public DateTime? LanvenexCDReady { get; set; }
        public PasswordGeneratorOptions PasswordGeneratorOptions { get; set; }

        [Obsolete]
        public List<MailCheckModel> UserMails { get; set; }

        [Obsolete]
        private static string OldLang { get; set; }
    }
}
