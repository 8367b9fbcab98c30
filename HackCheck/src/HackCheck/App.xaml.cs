using AbUpdate;
using AlbeLix.Helper;
using AlbeLix.Interfaces;
using AlbeLix.Models;
using H.NotifyIcon;
using HackCheck.Model;
using HackCheck.Model.HaveIBeenPwned;
using HackCheck.Model.Storage;
using HackCheck.View.Views.Notifications;
using HackCheck.View.Windows;
using HackCheck.ViewModel.ViewModels;
using HackCheck.ViewModel.ViewModels.Notifications;
using MinoDor;
using MinoDor.Model.LanvenexRegistration;
using MinoDor.Model.Pricing.Remote;
using MinoDor.Model.TrialScreen;
using PrinoTia;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace HackCheck
{
    /// <summary>
    /// The program: HackCheck's settings, accounts, scan and main window on top of AbstractApplication.
    /// </summary>
    public partial class App : AbstractApplication
    {
        /// <summary>
        /// When set, the address of the stand-in servers (stubs/Servers) that every remote host
        /// points at.
        /// </summary>
        public const string ServersVariable = "HACKCHECK_SERVERS";

        private Window _trialScreenShownFor;
        private TaskbarIcon _trayIcon;

        /// <summary>
        /// The same object as AbstractApplication.Settings, so that what HackCheck sets is saved at
        /// exit.
        /// </summary>
        public static new AppSettings Settings { get; private set; }

        public static bool IsLanvenex => AppInformation.Features.LanvenexRegistration;

        public static string AppTitle => AppInformation.Title;

        /// <summary>
        /// The account limits of the Lanvenex edition.
        /// </summary>
        public static int MaxEmailAccounts => 3;
        public static int MaxTelephoneAccounts => 2;
        public static int MaxTotalAccounts => 5;

        public static HackCheckBaseViewModel HackCheckBaseViewModel { get; private set; }

        public App()
        {
            UseServers(Environment.GetEnvironmentVariable(ServersVariable));
        }

        /// <summary>
        /// Points every remote host at the given address; null or empty changes nothing.
        /// </summary>
        private static void UseServers(string address)
        {
            if (string.IsNullOrWhiteSpace(address))
            {
                return;
            }

            AbUpdateFacade.RemoteUpdateHost = address;
            PrinoTiaFacade.RemoteRegistrationHost = address;
            PrinoTiaFacade.RemoteLicenseHost = address;
            RemotePricingService.RemotePricingHost = address;
            LanvenexRegistration.RemoteSerialHost = address;
            LanvenexInvitationApi.RemoteInvitationHost = address;
            HaveIBeenPwnedApi.RemoteBreachHost = address;
            AccountAlarm.TranslationApi.TranslationApiAccess.RemoteTranslationHost = address;
        }

        protected override AppInformation CreateAppInformation()
        {
            return new AppInformation
            {
                AppId = 42,
                AppName = "HackCheck",
                Title = "HackCheck",
                CompanyName = "Obrotia",
                Version = 1.0,
                Year = 2026,
                Purpose = Purpose.Website,
                PromoTag = "hackcheck",
                Features = new Features
                {
                    Expires = true
                }
            };
        }

        protected override ISettings InitializeSettings(AppInformation appInformation)
        {
            var filePath = ApplicationPathHelper.GetApplicationJsonSettingsPath(appInformation);
            Settings = (File.Exists(filePath) ? AppSettings.Load(filePath) : null) ?? new AppSettings(filePath);

            return Settings;
        }

        protected override void AppInitialization()
        {
            StorageHelper.Folder = ApplicationPathHelper.GetApplicationLocalAppDataPath(AppInformation);

            // The ID makes the mailed e-mail codes of this installation its own.
            if (string.IsNullOrEmpty(Settings.ID))
            {
                Settings.ID = Guid.NewGuid().ToString();
                Settings.Save();
            }

            MoveUserMails();

            HackCheckBaseViewModel = new HackCheckBaseViewModel(Log);
            HackCheckBaseViewModel.InitScan();
            ShowTrayIcon();
        }

        /// <summary>
        /// The tray icon (a blank placeholder); its popup brings the hidden main window back.
        /// </summary>
        private void ShowTrayIcon()
        {
            _trayIcon = new TaskbarIcon
            {
                ToolTipText = AppTitle,
                IconSource = new GeneratedIconSource { Background = System.Windows.Media.Brushes.SlateGray },
                TrayPopup = new TrayPopup(new TrayPopupViewModel())
            };
            _trayIcon.ForceCreate(false);
            Exit += (sender, e) => _trayIcon.Dispose();
        }

        protected override Window CreateMainWindow()
        {
            return new MainWindow
            {
                DataContext = HackCheckBaseViewModel
            };
        }

        /// <summary>
        /// Shows the trial screen: when the main window has rendered (force false) once per main
        /// window, whichever hook comes first; when the user asks (force true) every time.
        /// </summary>
        public void ShowTrialScreenFromExternal(bool force)
        {
            if (!force && _trialScreenShownFor == MainWindow)
            {
                return;
            }

            _trialScreenShownFor = MainWindow;
            // Started minimized, a running trial is told by a notification, as MinoDor does for the
            // licence; its button asks for the screen (force).
            if (!force && MinimizedMode && ShowTrialNotification())
            {
                return;
            }
            ShowTrialScreen();
        }

        /// <summary>
        /// Shows the days left of a running trial as a notification; false when the program does
        /// not expire or its trial has run out (the trial screen then decides).
        /// </summary>
        private bool ShowTrialNotification()
        {
            var p = AppInformation.Features.Expires ? GetTrialScreenParameter() : null;
            if (p == null || p.DaysLeft <= 0)
            {
                return false;
            }

            NotificationManager.AddNotification(new TrialNotificationPopup(new TrialNotificationViewModel(p.DaysLeft)));
            return true;
        }

        /// <summary>
        /// The base's trial parameter with HackCheck's four features on the trial screen.
        /// </summary>
        protected override TrialScreenParameter GetTrialScreenParameter()
        {
            var p = base.GetTrialScreenParameter();
            p.Feature1Key = "HackCheck.TrialScreen.Feature1";
            p.Feature1DescriptionKey = "HackCheck.TrialScreen.Feature1Description";
            p.Feature2Key = "HackCheck.TrialScreen.Feature2";
            p.Feature2DescriptionKey = "HackCheck.TrialScreen.Feature2Description";
            p.Feature3Key = "HackCheck.TrialScreen.Feature3";
            p.Feature3DescriptionKey = "HackCheck.TrialScreen.Feature3Description";
            p.Feature4Key = "HackCheck.TrialScreen.Feature4";
            p.Feature4DescriptionKey = "HackCheck.TrialScreen.Feature4Description";
            return p;
        }

        protected override void MainWindow_Rendered(object sender, EventArgs e)
        {
            ShowTrialScreenFromExternal(false);
        }

        /// <summary>
        /// Moves the accounts of the older settings (UserMails) into the storage, once.
        /// </summary>
        private static void MoveUserMails()
        {
#pragma warning disable CS0612 // UserMails and MailCheckModel are obsolete; they are read here to move them.
            if (Settings.MovedUserMails)
            {
                return;
            }

            if (Settings.UserMails != null)
            {
                var emailStorage = StorageHelper.Load<EmailStorage>();
                emailStorage.EmailAddresses ??= new List<MailModel>();
                foreach (var userMail in Settings.UserMails.Where(x => !emailStorage.EmailAddresses.Any(y => y.Email == x.EMail)))
                {
                    var mailModel = new MailModel(userMail.EMail);
                    // A breach ignored in the older settings stays ignored.
                    userMail.Breaches?.Where(x => x.IgnoreEntry).ToList().ForEach(x => mailModel.AddBreachIgnore(new BreachViewModel { Title = x.Title, Domain = x.Domain }.GetHashCode()));
                    emailStorage.EmailAddresses.Add(mailModel);
                }
                StorageHelper.Save(emailStorage);
                Settings.UserMails = null;
            }

            Settings.MovedUserMails = true;
            Settings.Save();
            Log.Info("User mails moved to the storage");
#pragma warning restore CS0612
        }
    }
}
