/*
 * Runs the WPF application lifecycle from startup to exit. Startup creates the app information,
 * applies the debug switch, claims the single-instance slot and builds the logger, bug reporter,
 * settings, language, telemetry, pricing and notifications. It then parses the remaining switches,
 * checks registration and shows the splash screen, the main window, the license information and
 * the update check. Later steps read the static Log, Settings, Language and AppInformation filled
 * by earlier ones, so the call order matters. Exit and session-ending both record a stop event,
 * save settings and shut the logger down, and a flag keeps this from running twice.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using AbBugReporter;
using AlbeLix;
using AlbeLix.Extensions;
using AlbeLix.Helper;
using AlbeLix.Interfaces;
using AlbeLix.Models;
using AbControlledAccess.Services;
using AbControlledAccess.Services.Interfaces;
using MinoDor.Model;
using MinoDor.Model.LanvenexRegistration;
using MinoDor.Model.LicenseScreen;
using MinoDor.Model.Pricing.Remote;
using MinoDor.Model.TipScreen;
using MinoDor.Model.TrialScreen;
using MinoDor.View.Controls.LicenseNotification;
using MinoDor.View.Controls.LicenseScreen;
using MinoDor.View.Controls.TipScreen;
using MinoDor.View.Controls.TrialScreen;
using MinoDor.ViewModel.Commands;
using MinoDor.ViewModel.ViewModels;
using AbLanguage;
using AbLog;
using AbLog.Commons.Enumerations;
using AbLog.Commons.Interfaces;
using AbNotification;
using AbNotification.Interface;
using PrinoTia;
using PrinoTia.Model.Enums;
using AbTelemetry;
using System.ComponentModel;
using System.Threading.Tasks;
using AbAnalytics;
using AbUpdate;
using AbUpdate.Model;
using AbUpdate.Model.Enums;
using AbUpdate.Model.Interfaces;
using AbUpdate.Model.Models;
using AbUpdate.Model.Remote;
using AbUpdate.Model.Remote.Interfaces;
using MinoDor.Helper;
using System.Collections.Generic;
using System.Diagnostics;

namespace MinoDor
{
    /// <summary>
    /// Subclasses supply the app information, the main window and their own initialization, and can
    /// override any step. Mode flags and shared services are public static properties, so they can
    /// be read without an instance but can only be set from this class and its subclasses.
    /// </summary>
    public abstract class AbstractApplication : Application
    {
        /// <summary>
        /// Set by the session-ending handler so that OnExit does not track a second stop event or
        /// run CleanUp again.
        /// </summary>
        protected bool _sessionEnded = false;
        /// <summary>
        /// Set when this process lost the single-instance registration; OnExit and
        /// MainWindow_Closing check it to skip tracking, cleanup and storing the window bounds.
        /// </summary>
        public static bool IsShuttingDownFromSingleInstance { get; protected set; } = false;
        /// <summary>
        /// Each switch is matched by exact, case-sensitive equality against whole command-line
        /// arguments, so "-Install" or "-install=1" would not match.
        /// </summary>
        public static readonly string InstallParameter = "-install";
        public static readonly string SilentParameter = "-silent";
        public static readonly string MinimizedParameter = "-minimized";
        public static readonly string AutorunParameter = "-autorun";
        public static readonly string UninstallParameter = "-uninstall";
        public static readonly string TestParameter = "-test";
        public static readonly string TestLicenseExpiresParameter = "-testLicenseExpires";
        public static readonly string TestLicenseExpiredParameter = "-testLicenseExpired";
        public static readonly string TestLicenseOverFirstTimeParameter = "-testLicenseOverFirstTime";
        public static readonly string TestTrial15Parameter = "-testTrial15";
        public static readonly string TestTrialOverParameter = "-testTrialOver";
        public static readonly string TestTrialOverFirstTimeParameter = "-testTrialOverFirstTime";
        public static readonly string BugReporterParameter = "-bugreporter";
        public static readonly string TestRegistrationParameter = "-testRegistration";
        public static readonly string InfoParameter = "-info";
        public static readonly string DebugParameter = "-debug";
        /// <summary>
        /// These stay false until EvaluateCommandLineParameters runs, so the logger, settings,
        /// language and telemetry setup that runs before it cannot depend on them.
        /// </summary>
        public static bool InstallMode { get; protected set; }
        public static bool UninstallMode { get; protected set; }
        public static bool SilentMode { get; protected set; }
        public static bool MinimizedMode { get; protected set; }
        public static bool AutorunMode { get; protected set; }
        public static bool TestMode { get; protected set; }
        public static bool TestLicenseExpiresMode { get; protected set; }
        public static bool TestLicenseExpiredMode { get; protected set; }
        public static bool TestLicenseOverFirstTimeMode { get; protected set; }
        public static bool TestTrial15Mode { get; protected set; }
        public static bool TestTrialOverMode { get; protected set; }
        public static bool TestTrialOverFirstTimeMode { get; protected set; }
        public static bool BugReporterMode { get; protected set; }
        public static bool TestRegistrationMode { get; protected set; }
        public static bool InfoMode { get; protected set; }
        /// <summary>
        /// Log is null until InitializeLogger runs, which is why the exit, cleanup and exception
        /// paths reach it through null-conditional calls.
        /// </summary>
        public static IAbLog Log { get; protected set; }
        public static Language Language { get; protected set; }
        public static AppInformation AppInformation { get; protected set; }
        public static ISettings Settings { get; protected set; }
        /// <summary>
        /// Remains null unless a splash screen was actually shown, and HideSplashScreen relies on
        /// that.
        /// </summary>
        private SplashScreen _splashScreen;
        private static readonly string TelemetryCategory = "application";
        /// <summary>
        /// Created in InitializeNotificationManager; ShowLicenseNotification throws if it is still
        /// null.
        /// </summary>
        public static NotificationManager NotificationManager { get; protected set; }

        /// <summary>
        /// SessionEnding is a static SystemEvents event, so the handler added here stays attached
        /// for the whole life of the process.
        /// </summary>
        protected AbstractApplication()
        {
            Startup += AbstractApplication_Startup;
            Exit += OnExit;
            SystemEvents.SessionEnding += SystemEvents_SessionEnding;
        }

        /// <summary>
        /// Called first during startup; GetAppInformation calls it again and returns that new
        /// result, not the static AppInformation.
        /// </summary>
        protected abstract AppInformation CreateAppInformation();
        /// <summary>
        /// Must not return null, because ShowMainWindow throws ApplicationException in that case.
        /// </summary>
        protected abstract Window CreateMainWindow();
        /// <summary>
        /// Runs after both registration checks and after the splash screen appears, but before the
        /// main window is created.
        /// </summary>
        protected abstract void AppInitialization();

        /// <summary>
        /// Runs as async void, so the Startup event returns at the first await and the rest of the
        /// sequence continues once CheckRegistration completes.
        /// </summary>
        protected virtual async void AbstractApplication_Startup(object sender, StartupEventArgs e)
        {
            // Nothing can be logged yet, so any failure in this block ends the process immediately
            // through Environment.FailFast.
            try
            {
                AppInformation = CreateAppInformation();

                // Read before the logger exists so that InitializeLogger can pick the debug level.
                EvaluateDebugCommandLineParameter();

                // Another running instance owns the slot: the flag is set before Shutdown so that
                // OnExit skips telemetry and cleanup for this short-lived process.
                if (!InitializeSingleInstance())
                {
                    IsShuttingDownFromSingleInstance = true;
                    Shutdown();
                    return;
                }

                InitializeLogger(AppInformation);
            }
            catch (Exception ex)
            {
                Environment.FailFast("Error initializing logger", ex);
            }

            // A bug reporter failure is only logged, and startup goes on without global exception
            // handling.
            try
            {
                InitializeBugReporter();
            }
            catch (Exception ex)
            {
                Log.Error($"Error while initializing BugReporter", ex);
            }

            // Applied before telemetry, pricing and registration make any network calls.
            HandleTlsVersionForWindows7();

            // Settings must come before the language, because the stored language code selects the
            // culture.
            Settings = InitializeSettings(AppInformation);
            Log.Info($"Settings initialized");

            InitializeLanguage(Settings.Language, Log);

            InitializeTelemetry(AppInformation, Language?.SelectedLanguage, Log);

            InitializePriceService();

            InitializeNotificationManager();

            // Returns false for install, uninstall, bug-reporter, license-test and
            // registration-test runs; startup stops there and no start event is tracked.
            if (!EvaluateCommandLineParameters())
            {
                return;
            }

            OnTrackStart(AutorunMode);

            // Explicit shutdown keeps dialogs that close before the main window exists
            // (registration, splash) from ending the application; ShowMainWindow later switches to
            // OnMainWindowClose.
            Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;

            Log.Info($"CommandLine parameters evaluated!");

            // A silent run creates no window, and because shutdown is explicit the process keeps
            // running until Shutdown is called.
            if (SilentMode)
            {
                Log.Info($"Started in SilentMode.");
                return;
            }

            // A failed or declined registration ends the process with exit code 1.
            var isRegistered = await CheckRegistration(AppInformation);
            if (!isRegistered)
            {
                Shutdown(1);
                return;
            }
            Log.Info($"Registration checked");

            // Runs after registration, because analytics reads the registered user's email and id.
            CallAnalytics();

            var isLanvenexRegistered = CheckLanvenexRegistration(AppInformation);
            if (!isLanvenexRegistered)
            {
                Shutdown(1);
                return;
            }
            Log.Info($"CheckLanvenexRegistration called");

            // The splash screen covers AppInitialization and main window creation and is hidden
            // only after the license information has been handled.
            ShowSplashScreen();
            AppInitialization();
            Log.Info($"App initialized");
            ShowMainWindow();

            // Runs after the main window exists, so that a license dialog can be owned by it and
            // centered on it.
            ShowLicenseInformation();

            HideSplashScreen();

            CheckForUpdate();
        }

        /// <summary>
        /// On Windows 7 this forces TLS 1.2 for the whole process's ServicePointManager
        /// connections; a failure only logs a warning.
        /// </summary>
        protected virtual void HandleTlsVersionForWindows7() 
        {
            if (WindowsVersionHelper.Version == WindowsVersion.Windows7)
            {
                try
                {
                    System.Net.ServicePointManager.Expect100Continue = true;
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                }
                catch (Exception e)
                {
                    Log.Warn("Error while applying network fix", e);
                }
            }
        }

        /// <summary>
        /// Returns before the check finishes; the result is handled in a continuation on the check
        /// task.
        /// </summary>
        protected virtual void CheckForUpdate()
        {
            if (!Settings.IsAutomaticUpdateEnabled)
            {
                return;
            }

            Log.Info($"Checked for update");

            // The manager is wired with the update host, token and download directory that come
            // from the update facade.
            IAbUpdateManager manager = new AbUpdateManager(Log, new RemoteUpdateService(Log, new RemoteUpdateEndpoint(AppInformation, Log, AbUpdateFacade.RemoteUpdateHost, AbUpdateFacade.UpdateToken), AbUpdateFacade.GetDownloadDirectory(AppInformation)));
            // The same flag is passed to both the availability check and the download.
            bool debug = false;
            manager.CheckForUpdateAsync(AppInformation, Language.SelectedLanguage.CultureInfo, debug).ContinueWith(result =>
            {
                // A faulted check or a null result is logged and no message is shown.
                if (result.Exception != null)
                {
                    Log.Error("");
                    return;
                }
                
                if (result.Result == null)
                {
                    Log.Error("");
                    return;
                }

                if (!result.Result.IsUpdateAvailable)
                {
                    return;
                }

                // DirectDownload updates are downloaded first, and the user is told only when the download
                // state reaches Finished. Other update types are announced right away
                // with a link for a manual download.
                if (result.Result.UpdateType == UpdateType.DirectDownload)
                {
                    manager.RetrieveUpdateAsync(AppInformation, Language.SelectedLanguage.CultureInfo, debug, e =>
                    {
                        // Only Finished triggers a message; the progress, error, cancellation and
                        // validation states produce no visible result here.
                        switch (e.UpdateDownloadState)
                        {
                            case UpdateDownloadState.DownloadUpdateAvailability:
                                break;
                            case UpdateDownloadState.DownloadProgress:
                                break;
                            case UpdateDownloadState.Download:
                                break;
                            case UpdateDownloadState.DownloadCanceled:
                                break;
                            case UpdateDownloadState.DownloadError:
                                break;
                            case UpdateDownloadState.DownloadedAvailability:
                                break;
                            case UpdateDownloadState.DownloadChecksumValidation:
                                break;
                            case UpdateDownloadState.DownloadChecksumValidated:
                                break;
                            case UpdateDownloadState.DownloadExtracting:
                                break;
                            case UpdateDownloadState.DownloadExtracted:
                                break;
                            case UpdateDownloadState.DownloadTerminate:
                                break;
                            case UpdateDownloadState.Finished:
                                UpdateDownloaded(result.Result);
                                break;
                        }
                    });
                }
                else
                {
                    ManualUpdateAvailable(result.Result);
                }
            });
        }

        /// <summary>
        /// The version is formatted with two decimals using the invariant culture, for example 1.5
        /// becomes "1.50" whatever the user's locale.
        /// </summary>
        protected virtual void UpdateDownloaded(UpdateCheckResult result)
        {
            if (result != null)
            {
                UpdateMessageHelper.ShowUpdateAvailable(AppInformation.Title, FormattableString.Invariant($"{result.UpdateVersion:0.00}"), Log);
            }
        }

        /// <summary>
        /// Unlike UpdateDownloaded there is no null check here; the update link is passed as text
        /// along with the formatted version.
        /// </summary>
        protected virtual void ManualUpdateAvailable(UpdateCheckResult result)
        {
            UpdateMessageHelper.ShowManualUpdateAvailable(AppInformation.Title, result.UpdateUri.ToString(), FormattableString.Invariant($"{result.UpdateVersion:0.00}"), Log);
        }

        /// <summary>
        /// Skipped for business builds or when no user email is known. The promo-tag call is
        /// started without being awaited, and its errors are only logged.
        /// </summary>
        protected virtual void CallAnalytics()
        {
            if (AppInformation.Purpose == Purpose.Business || string.IsNullOrEmpty(PrinoTiaFacade.GetUserEmail()))
            {
                return;
            }

            try
            {
                AbAnalyticsFacade.Compose(AppInformation, PrinoTiaFacade.GetUserEmail(), PrinoTiaFacade.GetUserId(), Language, Log);
                TaskHelper.RunAsyncMethodAndLogErrors(AbAnalyticsFacade.TrackPromoTag, Log);
                Log.Info($"Analytics called");
            }
            catch (Exception ex)
            {
                Log.Error("Error while calling Analytics", ex);
            }
        }

        /// <summary>
        /// Wired in ShowMainWindow; a sender that is not a Window becomes null and the restore does
        /// nothing.
        /// </summary>
        protected virtual void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            RestoreWindowSizeAndPosition(sender as Window);
        }

        /// <summary>
        /// Nothing is stored while the window is minimized or hidden, so the saved bounds keep the
        /// last normal placement.
        /// </summary>
        protected virtual void StoreWindowSizeAndPosition(Window window)
        {
            if (window == null || Settings == null || AppInformation == null)
            {
                return;
            }
            
            if (window.WindowState == WindowState.Minimized || window.Visibility != Visibility.Visible)
            {
                return;
            }

            Settings.IsMainWindowMaximized = window.WindowState == WindowState.Maximized;
            Settings.MainWindowLeft = window.Left;
            Settings.MainWindowTop = window.Top;
            Settings.MainWindowHeight = window.Height;
            Settings.MainWindowWidth = window.Width;
        }

        /// <summary>
        /// Restores the saved bounds only when all four values exist. The saved rectangle's center
        /// selects the monitor, for example left 100, top 50, width 800, height 600 gives a center
        /// of (500, 350).
        /// </summary>
        protected virtual void RestoreWindowSizeAndPosition(Window window)
        {
            if (window == null || Settings == null)
            {
                return;
            }

            if (!Settings.MainWindowLeft.HasValue
                || !Settings.MainWindowTop.HasValue
                || !Settings.MainWindowWidth.HasValue
                || !Settings.MainWindowHeight.HasValue)
            {
                return;
            }

            double left = Settings.MainWindowLeft.Value;
            double top = Settings.MainWindowTop.Value;
            double width = Settings.MainWindowWidth.Value;
            double height = Settings.MainWindowHeight.Value;
            double appCenterX = left + width / 2;
            double appCenterY = top + height / 2;
            
            List<Monitor> monitors = MonitorHelper.GetAllMonitors();
            // Falls back to the primary monitor when the center lies on no monitor; if none is
            // found, the bounds stay as the window set them, but the maximized state is still
            // applied.
            Monitor appMonitor = MonitorHelper.GetMonitorFromPoint(monitors, appCenterX, appCenterY) 
                                 ?? monitors.Find(p => p.IsPrimary);
            if (appMonitor != null)
            {
                // A rectangle fully inside the monitor is used exactly; otherwise the same size is
                // centered on that monitor, and a null result from the helper leaves the bounds
                // unchanged.
                if (MonitorHelper.IsRectangleCompletelyInMonitor(appMonitor, new Rect(left, top, width, height)))
                {
                    window.Left = left;
                    window.Top = top;
                    window.Width = width;
                    window.Height = height;
                }
                else
                {
                    Rect? newBounds = MonitorHelper.GetCenteredAppRectInMonitor(appMonitor, width, height);
                    if (newBounds != null)
                    {
                        window.Left = newBounds.Value.Left;
                        window.Top = newBounds.Value.Top;
                        window.Width = newBounds.Value.Width;
                        window.Height = newBounds.Value.Height;
                    }
                }
            }

            // The normal bounds are set before maximizing, so leaving the maximized state returns
            // to the restored size and position.
            if (Settings.IsMainWindowMaximized)
            {
                window.WindowState = WindowState.Maximized;
            }
        }

        /// <summary>
        /// Wired to ContentRendered, so the trial screen appears only after the main window has
        /// drawn its content and can act as the dialog owner.
        /// </summary>
        protected virtual void MainWindow_Rendered(object sender, EventArgs e)
        {
            ShowTrialScreen();
        }

        /// <summary>
        /// Lets the logoff continue, records the stop with systemShutdown true, which only queues
        /// the event locally, and cleans up; the flag makes the later OnExit skip a second pass.
        /// </summary>
        protected virtual void SystemEvents_SessionEnding(object sender, SessionEndingEventArgs e)
        {
            _sessionEnded = true;
            e.Cancel = false;
            
            try
            {
                OnTrackStop(true);
            }
            catch (Exception exception)
            {
                Log?.Error(exception);
            }
            finally
            {
                CleanUp();
            }
        }

        /// <summary>
        /// Skipped when the session-ending handler already cleaned up or when this process was a
        /// rejected second instance.
        /// </summary>
        protected virtual void OnExit(object sender, ExitEventArgs e)
        {
            if (_sessionEnded || IsShuttingDownFromSingleInstance)
            {
                return;
            }
            
            try
            {
                OnTrackStop(false);
            }
            catch (Exception exception)
            {
                Log?.Error(exception);
            }
            finally
            {
                CleanUp();
            }
        }

        /// <summary>
        /// Writes the running version into the settings before saving, so after a -test run the
        /// stored version is 0.0001. The logger is shut down in finally even if saving fails.
        /// </summary>
        protected virtual void CleanUp()
        {
            try
            {
                if (Settings != null)
                {
                    Settings.Version = AppInformation.Version;
                    Settings.Save();
                }
            }
            catch (Exception exception)
            {
                Log?.Error(exception);
            }
            finally
            {
                Log?.Shutdown();
            }
        }

        /// <summary>
        /// Skipped for a rejected second instance; otherwise the bounds are saved before the tip
        /// dialog opens modally while the main window is closing.
        /// </summary>
        protected virtual void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            if (IsShuttingDownFromSingleInstance)
            {
                return;
            }
            
            StoreWindowSizeAndPosition(sender as Window);

            if (AppInformation.Features.TipScreen)
            {
                ShowTipScreen();
            }
        }

        /// <summary>
        /// Subclasses opt in; ShowSplashScreen also skips the splash screen in minimized mode.
        /// </summary>
        protected virtual bool IsSplashScreenEnabled => false;

        /// <summary>
        /// A null or empty path makes ShowSplashScreen use the default splash image resource.
        /// </summary>
        protected virtual string GetSplashScreenResourcePath() { return null; }

        protected virtual TipScreenParameter GetTipScreenParameter()
        {
            var p = new TipScreenParameter
            {
                AppInformation = AppInformation,
                Language = Language
            };
            return p;
        }

        /// <summary>
        /// The trial length is 30 days. If the facade throws NullReferenceException, the full 30
        /// days are assumed. Test switches then override the value: -testTrial15 gives 15, and the
        /// two trial-over switches give 0, which wins because it is applied later.
        /// </summary>
        protected virtual TrialScreenParameter GetTrialScreenParameter()
        {
            var maxDays = 30;

            var p = new TrialScreenParameter
            {
                AppInformation = AppInformation,
                Language = Language,
                MaxDays = maxDays
            };

            try { p.DaysLeft = PrinoTiaFacade.TrialDaysLeft(maxDays); }
            catch (NullReferenceException e) 
            {
                Log.Error(e);
                p.DaysLeft = maxDays;
            }

            if (TestTrial15Mode)
            {
                p.DaysLeft = 15;
            }
            if (TestTrialOverMode || TestTrialOverFirstTimeMode)
            {
                p.DaysLeft = 0;
            }

            // Clearing IsExpired makes ShowTrialScreen treat the trial-over screen as shown for
            // the first time.
            if (TestTrialOverFirstTimeMode)
            {
                Settings.IsExpired = false;
            }

            return p;
        }

        /// <summary>
        /// A lookup that throws NullReferenceException counts as 0 days, which is treated as
        /// expired. -testLicenseExpires gives 6 and -testLicenseExpired gives 0, and the second
        /// wins when both are given.
        /// </summary>
        protected virtual LicenseScreenParameter GetLicenseScreenParameter()
        {
            var p = new LicenseScreenParameter
            {
                AppInformation = AppInformation,
                Language = Language
            };

            try { p.DaysLeft = PrinoTiaFacade.GetDaysUntilLicenseExpires(); }
            catch (NullReferenceException e)
            {
                Log.Error("Error while retrieving license days left", e);
                p.DaysLeft = 0;
            }

            if (TestLicenseExpiresMode)
            {
                p.DaysLeft = 6;
            }
            if (TestLicenseExpiredMode)
            {
                p.DaysLeft = 0;
            }

            return p;
        }

        /// <summary>
        /// Install is sent directly or queued by the telemetry facade; the other events below are
        /// queued locally first.
        /// </summary>
        protected virtual void OnTrackInstall()
        {
            AbTelemetryFacade.SendOrAddEventTelemetry(TelemetryCategory, "install");
        }

        /// <summary>
        /// The uninstall event is queued and then the whole local queue is sent at once, if it
        /// holds any entries.
        /// </summary>
        protected virtual void OnTrackUninstall()
        {
            AbTelemetryFacade.AddLocalEventTelemetry(TelemetryCategory, "uninstall");
            
            if (AbTelemetryFacade.GetTelemetryEntryCount() > 0)
            {
                AbTelemetryFacade.SendLocalTelemetry();
            }
        }

        /// <summary>
        /// Records whether the launch came from autorun and then flushes the queued events,
        /// including any left over from earlier runs.
        /// </summary>
        protected virtual void OnTrackStart(bool autorun)
        {
            AbTelemetryFacade.AddLocalEventTelemetry(TelemetryCategory, "start", autorun);
            
            if (AbTelemetryFacade.GetTelemetryEntryCount() > 0)
            {
                AbTelemetryFacade.SendLocalTelemetry();
            }
        }

        /// <summary>
        /// No stop event is recorded for install or uninstall runs. On a system shutdown the event
        /// is only queued locally and is sent with the next flush.
        /// </summary>
        protected virtual void OnTrackStop(bool systemShutdown)
        {
            if (InstallMode || UninstallMode)
            {
                return;
            }
            
            AbTelemetryFacade.AddLocalEventTelemetry(TelemetryCategory, "shutdown", systemShutdown);
            
            if (!systemShutdown && AbTelemetryFacade.GetTelemetryEntryCount() > 0)
            {
                AbTelemetryFacade.SendLocalTelemetry();
            }
        }

        /// <summary>
        /// Empty hooks, called during switch parsing, that subclasses can override.
        /// </summary>
        protected virtual void OnInstallMode() { }

        protected virtual void OnUninstallMode() { }

        protected virtual void OnSilentMode() { }

        protected virtual void OnMinimizedMode() { }

        /// <summary>
        /// InitializeLogger and InitializeBugReporter read this flag, and both run after it is set.
        /// </summary>
        protected virtual void OnDebugMode()
        {
            AppInformation.DebugMode = true;
        }

        /// <summary>
        /// This version value is also what CleanUp writes into the settings on exit.
        /// </summary>
        protected virtual void OnTestMode()
        {
            AppInformation.Version = 0.0001;
        }

        /// <summary>
        /// Shows a blocking message during switch parsing, after which startup continues normally.
        /// </summary>
        protected virtual void OnInfoMode()
        {
            MessageBox.Show("PromoTag: " + AppInformation.PromoTag);
        }

        /// <summary>
        /// Throws and catches a test exception so that it goes through the same HandleException
        /// path as an unhandled one, opening the bug reporter popup.
        /// </summary>
        protected virtual void OnBugReporterMode()
        {
            try
            {
                throw new ApplicationException("This is a bug reporter test!");
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        /// <summary>
        /// Forces a home-purpose lite registration under a test company name and runs it. The
        /// caller receives control back at the first await, and the company data folder is deleted
        /// only after the registration finishes.
        /// </summary>
        protected virtual async void OnTestRegistrationMode()
        {
            AppInformation.Features.LiteRegistration = true;
            AppInformation.Purpose = Purpose.Home;
            AppInformation.CompanyName = "Obrotia-Test";
            PrinoTiaFacade.Compose(AppInformation, Language.SelectedLanguage.CultureInfo, Log, PrinoTiaTypeEnum.Default, Language);
            await PrinoTiaFacade.StartRegistration();
            var dir = ApplicationPathHelper.GetCompanyLocalAppDataPath(AppInformation.CompanyName);
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Forces license use, deletes the test company's local data folder so license state starts
        /// empty, then runs the normal license flow; startup stops after this.
        /// </summary>
        void OnTestLicenseMode()
        {
            AppInformation.Features.UseLicense = true;
            AppInformation.CompanyName = "Obrotia-Test";
            PrinoTiaFacade.Compose(AppInformation, Language.SelectedLanguage.CultureInfo, Log, PrinoTiaTypeEnum.License, Language);
            var dir = ApplicationPathHelper.GetCompanyLocalAppDataPath(AppInformation.CompanyName);
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }

            ShowLicenseInformation();
        }

        /// <summary>
        /// The registration key is built from the app name, and a second launch is handled through
        /// ShowApplicationCommand; a false result makes startup shut this process down.
        /// </summary>
        protected virtual bool InitializeSingleInstance()
        {
            return SingleInstance.Register($"Obrotia.{AppInformation.AppName}", new ShowApplicationCommand(), true);
        }

        /// <summary>
        /// The first argument is the executable path, so only real switches can match.
        /// </summary>
        protected virtual void EvaluateDebugCommandLineParameter()
        {
            var debugMode = Environment.GetCommandLineArgs().Any(arg => arg == DebugParameter);
            if (debugMode)
            {
                OnDebugMode();
            }
        }

        /// <summary>
        /// Every flag is read on its own, so several can be set at once. Install, uninstall,
        /// bug-reporter, license-test and registration-test runs return false, in that priority,
        /// and the remaining switches only run their hooks.
        /// </summary>
        protected virtual bool EvaluateCommandLineParameters()
        {
            InstallMode = Environment.GetCommandLineArgs().Any(arg => arg == InstallParameter);
            UninstallMode = Environment.GetCommandLineArgs().Any(arg => arg == UninstallParameter);
            SilentMode = Environment.GetCommandLineArgs().Any(arg => arg == SilentParameter);
            MinimizedMode = Environment.GetCommandLineArgs().Any(arg => arg == MinimizedParameter);
            TestLicenseExpiresMode = Environment.GetCommandLineArgs().Any(arg => arg == TestLicenseExpiresParameter);
            TestLicenseExpiredMode = Environment.GetCommandLineArgs().Any(arg => arg == TestLicenseExpiredParameter);
            TestLicenseOverFirstTimeMode = Environment.GetCommandLineArgs().Any(arg => arg == TestLicenseOverFirstTimeParameter);
            TestMode = Environment.GetCommandLineArgs().Any(arg => arg == TestParameter);
            TestTrial15Mode = Environment.GetCommandLineArgs().Any(arg => arg == TestTrial15Parameter);
            TestTrialOverMode = Environment.GetCommandLineArgs().Any(arg => arg == TestTrialOverParameter);
            TestTrialOverFirstTimeMode = Environment.GetCommandLineArgs().Any(arg => arg == TestTrialOverFirstTimeParameter);
            BugReporterMode = Environment.GetCommandLineArgs().Any(arg => arg == BugReporterParameter);
            TestRegistrationMode = Environment.GetCommandLineArgs().Any(arg => arg == TestRegistrationParameter);
            InfoMode = Environment.GetCommandLineArgs().Any(arg => arg == InfoParameter);
            AutorunMode = Environment.GetCommandLineArgs().Any(arg => arg == AutorunParameter);

            // An install run tracks the event, grants controlled-folder access, runs the hook and
            // then exits without showing any window.
            if (InstallMode)
            {
                OnTrackInstall();
                ProvideAccessToControlledFolder();
                OnInstallMode();
                Current.Shutdown();
                return false;
            }

            if (UninstallMode)
            {
                OnTrackUninstall();
                OnUninstallMode();
                Current.Shutdown();
                return false;
            }

            if (BugReporterMode)
            {
                OnBugReporterMode();
                return false;
            }

            if (TestLicenseExpiresMode || TestLicenseExpiredMode || TestLicenseOverFirstTimeMode)
            {
                OnTestLicenseMode();
                return false;
            }

            // Trial test switches force the expiring feature on so that ShowTrialScreen runs and
            // uses the overridden day counts.
            if (TestTrial15Mode || TestTrialOverMode || TestTrialOverFirstTimeMode)
            {
                AppInformation.Features.Expires = true;
            }
            
            if (TestRegistrationMode)
            {
                OnTestRegistrationMode();
                Current?.Shutdown();
                return false;
            }

            if (InfoMode)
            {
                OnInfoMode();
            }

            if (TestMode)
            {
                OnTestMode();
            }

            if (SilentMode)
            {
                OnSilentMode();
            }

            if (MinimizedMode)
            {
                OnMinimizedMode();
            }

            return true;
        }

        /// <summary>
        /// Show(false) turns off automatic closing, so the splash screen stays until
        /// HideSplashScreen closes it explicitly.
        /// </summary>
        protected virtual void ShowSplashScreen()
        {
            if (IsSplashScreenEnabled && !MinimizedMode)
            {
                var splashScreenResourcePath = GetSplashScreenResourcePath();
                if (string.IsNullOrEmpty(splashScreenResourcePath))
                {
                    _splashScreen = new SplashScreen(Assembly.GetEntryAssembly(), @"/Resources/Images/SplashScreen.png");
                }
                else
                {
                    _splashScreen = new SplashScreen(Assembly.GetEntryAssembly(), splashScreenResourcePath);
                }
                _splashScreen.Show(false);
            }

            Log.Info($"ShowSplashScreen called");
        }

        protected virtual void HideSplashScreen()
        {
            // A zero duration closes the splash screen at once without a fade-out.
            _splashScreen?.Close(TimeSpan.Zero);
            
            Log.Info($"HideSplashScreen called");
        }

        /// <summary>
        /// If an override's parameter has no app information, the static one is filled in.
        /// </summary>
        protected virtual void ShowTipScreen()
        {
            var p = GetTipScreenParameter();
            if (p.AppInformation == null)
            {
                p.AppInformation = AppInformation;
            }
            
            var tipScreen = new TipScreenWindow(p, Log)
            {
                Owner = MainWindow,
                Title = AppInformation.Title,
            };
            
            tipScreen.ShowDialog();
        }

        /// <summary>
        /// Subclasses may override this; by default an expired trial ends the process with exit
        /// code 1.
        /// </summary>
        protected virtual void OnTrialExpired()
        {
            Current.Shutdown(1);
        }

        /// <summary>
        /// With no days left, the trial-over dialog is shown, IsExpired is stored and the process
        /// exits. Otherwise a stale IsExpired is cleared and the running dialog is shown. For
        /// example, the first launch after expiry passes "first time" as true, and the next launch
        /// passes false because IsExpired is now set.
        /// </summary>
        protected virtual void ShowTrialScreen()
        {
            if (!AppInformation.Features.Expires)
            {
                return;
            }
            
            // A subclass returning null while the expiring feature is on is reported as an
            // exception rather than silently skipped.
            var p = GetTrialScreenParameter();
            if (p == null)
            {
                throw new NullReferenceException("AppInformation.Features.Expires is true and TrialScreenParameter is null");
            }

            if (p.DaysLeft <= 0)
            {
                var trialOverScreen = new TrialOverScreenWindow(p, TestTrialOverFirstTimeMode || !Settings.IsExpired, Log)
                {
                    Title = AppInformation.Title,
                };
                if (MainWindow != null)
                {
                    trialOverScreen.Owner = MainWindow;
                    trialOverScreen.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
                else
                {
                    trialOverScreen.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
                
                trialOverScreen.ShowDialog();

                Settings.IsExpired = true;
                // Only ArgumentException from Save is caught here; any other exception propagates.
                try
                {
                    Settings.Save();
                }
                catch (ArgumentException exception)
                {
                    Log?.Error(exception);
                }

                OnTrialExpired();
            }
            else
            {
                if (Settings.IsExpired)
                {
                    try
                    {
                        Settings.IsExpired = false;
                        Settings.Save();
                    }
                    catch (ArgumentException exception)
                    {
                        Log?.Error(exception);
                    }
                }
                
                var runningScreen = new TrialRunningScreenWindow(p, Log)
                {
                    Title = AppInformation.Title,
                };
                if (MainWindow != null)
                {
                    runningScreen.Owner = MainWindow;
                    runningScreen.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
                else
                {
                    runningScreen.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
                
                runningScreen.ShowDialog();
            }
        }

        protected virtual void OnLicenseExpired()
        {
            Current.Shutdown(1);
        }

        /// <summary>
        /// int.MaxValue means there is nothing to show. Zero or fewer days shows the dialog and
        /// then exits. Exactly 14 days or 1 to 7 days warns, through a notification in minimized or
        /// silent mode and through the dialog otherwise; for example 10 days shows nothing and 5
        /// days warns.
        /// </summary>
        protected virtual void ShowLicenseInformation()
        {
            if (!AppInformation.Features.UseLicense)
            {
                return;
            }
            
            var p = GetLicenseScreenParameter();
            if (p == null)
            {
                throw new NullReferenceException("AppInformation.Features.UseLicense is true and LicenseScreenParameter is null");
            }

            if (p.DaysLeft == int.MaxValue)
            {
                return;
            }

            if (p.DaysLeft <= 0)
            {
                ShowLicenseScreenDialog(p);

                OnLicenseExpired();
            }
            else if (p.DaysLeft == 14 || p.DaysLeft <= 7)
            {
                if (MinimizedMode || SilentMode)
                {
                    ShowLicenseNotification(p);
                }
                else
                {
                    ShowLicenseScreenDialog(p);
                }
            }
        }

        /// <summary>
        /// The dialog is centered on the main window unless that window is itself a license screen;
        /// in that case it is centered on the screen.
        /// </summary>
        protected virtual void ShowLicenseScreenDialog(LicenseScreenParameter parameter)
        {
            var licenseScreen = new LicenseScreenWindow(parameter, TestLicenseOverFirstTimeMode || !Settings.IsExpired, Log)
            {
                Title = AppInformation.Title,
            };
            if (MainWindow != null && !(MainWindow is LicenseScreenWindow))
            {
                licenseScreen.Owner = MainWindow;
                licenseScreen.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                licenseScreen.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            
            licenseScreen.ShowDialog();
        }

        /// <summary>
        /// Throws if called before InitializeNotificationManager has created the manager.
        /// </summary>
        protected virtual void ShowLicenseNotification(LicenseScreenParameter parameter)
        {
            if (NotificationManager == null)
            {
                throw new NullReferenceException("AppInformation.Features.UseLicense is true and NotificationManager is null");
            }
                    
            var vm = new LicenseNotificationViewModel(parameter);
            var notificationView = new LicenseNotificationView
            {
                DataContext = vm
            };
            
            NotificationManager.AddNotification(notificationView);
        }

        /// <summary>
        /// Handlers are attached before Show so that Loaded and ContentRendered are caught.
        /// Switching to OnMainWindowClose means closing this window ends the application.
        /// </summary>
        protected virtual void ShowMainWindow()
        {
            var window = CreateMainWindow();
            if (window == null)
            {
                throw new ApplicationException("MainWindow is null");
            }

            Current.MainWindow = window;
            window.Closing += MainWindow_Closing;
            window.Loaded += MainWindow_Loaded;
            window.ContentRendered += MainWindow_Rendered;

            // The state is set before Show, so a minimized start never appears in its normal
            // position.
            if (MinimizedMode)
            {
                Current.MainWindow.WindowState = WindowState.Minimized;
            }

            Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
            window.Show();
            Log.Info($"MainWindow shown");
        }

        /// <summary>
        /// The debug switch selects the Debug level; every other run logs at Info level and above.
        /// </summary>
        protected virtual void InitializeLogger(AppInformation appInformation)
        {
            if (AppInformation.DebugMode)
            {
                Log = new Log(appInformation, coreVersion: AbCoreInfo.VersionFormatted, logLevel: AbLogLevel.Debug);
            }
            else
            {
                Log = new Log(appInformation, coreVersion: AbCoreInfo.VersionFormatted, logLevel: AbLogLevel.Info);
            }
            Log.Info($"Logger initialized");
        }

        protected virtual void InitializeTelemetry(AppInformation appInformation, AbLanguage.Model.LanguageMeta language, IAbLog logger)
        {
            AbTelemetryFacade.Compose(appInformation, language?.CultureInfo, logger: logger);
            Log.Info($"Telemetry initialized");
        }

        /// <summary>
        /// The default handler is used unless debug mode runs with a debugger attached. In that
        /// case XAML debug mode installs the debug handler, and otherwise no handler is installed,
        /// so the debugger sees the exceptions.
        /// </summary>
        protected virtual void InitializeBugReporter()
        {
            
            if(!AppInformation.DebugMode || (AppInformation.DebugMode && !Debugger.IsAttached))
            {
                AbBugReporterDefault.SetupExceptionHandling(Current, AbBugReporterDefault.GetDefaultExceptionHandler(HandleException));
                Log.Info($"BugReporter initialized");
            }
            else if (AppInformation.XamlDebugMode)
            {
                AbBugReporterDefault.SetupExceptionHandling(Current, new DebugExceptionHandler());
                Log.Info($"BugReporter initialized");
            }
        }

        /// <summary>
        /// A fresh settings object bound to the file path is the fallback when the file is missing
        /// or loading returns null.
        /// </summary>
        protected virtual ISettings InitializeSettings(AppInformation appInformation)
        {
            var filePath = ApplicationPathHelper.GetApplicationJsonSettingsPath(appInformation);
            ISettings settings = new BaseSettings(filePath);

            if (File.Exists(filePath))
            {
                var fileSettings = BaseSettings.Load(filePath);
                settings = fileSettings ?? settings;
            }

            return settings;
        }

        /// <summary>
        /// Startup ignores the return value and reads the static Language instead.
        /// </summary>
        protected virtual AbLanguage.Model.LanguageMeta InitializeLanguage(string language = null, IAbLog logger = null)
        {
            Language = new AbLanguage.Language(selectedLanguageCode: language, logger: logger);
            
            Log.Info($"Language initialized");
            
            return Language.SelectedLanguage;
        }

        /// <summary>
        /// Returns true when the feature is off. It uses the registered user's email, so it must
        /// run after CheckRegistration has set up the registration facade.
        /// </summary>
        protected virtual bool CheckLanvenexRegistration(AppInformation appInformation)
        {
            if (!AppInformation.Features.LanvenexRegistration)
            {
                return true;
            }

            return MinoDor.Model.LanvenexRegistration.LanvenexRegistration.CheckLanvenexRegistration(
                appInformation,
                PrinoTiaFacade.GetUserEmail(),
                Log);
        }

        protected virtual void InitializePriceService()
        {
            RemotePricingService.InitializeService(Log);
        }

        protected virtual void InitializeNotificationManager()
        {
            NotificationManager = new NotificationManager();
        }

        /// <summary>
        /// The registration type is chosen by priority: license first, then optional registration,
        /// then the default type. The facade must be set up here before analytics and the other
        /// registration checks read user data.
        /// </summary>
        protected virtual async Task<bool> CheckRegistration(AppInformation appInformation)
        {
            if (AppInformation.Features.UseLicense)
            {
                PrinoTiaFacade.Compose(appInformation, Language.SelectedLanguage.CultureInfo, Log, PrinoTiaTypeEnum.License, Language);
            }
            else if (AppInformation.Features.UseOptionalRegistration)
            {
                PrinoTiaFacade.Compose(appInformation, Language.SelectedLanguage.CultureInfo, Log, PrinoTiaTypeEnum.MelvaLio, Language);
            }
            else
            {
                PrinoTiaFacade.Compose(appInformation, Language.SelectedLanguage.CultureInfo, Log, PrinoTiaTypeEnum.Default, Language);
            }

            return await PrinoTiaFacade.StartRegistrationBoolean();
        }

        /// <summary>
        /// Logs the exception, flushes the log so the buffered entries include it, then builds a
        /// report with those entries, the user's identity and the language name, and shows the
        /// popup.
        /// </summary>
        protected virtual async void HandleException(Exception ex)
        {
            Log?.Error($"UNHANDLED EXCEPTION: {ex}");
            await Log?.Flush();
            var report = BugReporter.CreateBugReport(AppInformation, ex, Log?.FetchBufferedLogItems(), PrinoTiaFacade.GetUserEmail(), PrinoTiaFacade.GetUserId(), Language?.SelectedLanguage?.LanguageName);
            await BugReporter.ShowBugReporterPopup(report, Log, true, canChoose: true);
        }

        /// <summary>
        /// Builds new app information on each call instead of returning the static instance.
        /// </summary>
        public AppInformation GetAppInformation()
        {
            return CreateAppInformation();
        }

        /// <summary>
        /// Subclasses opt in; the access is only requested during install runs.
        /// </summary>
        protected virtual bool IsAccessToControlledFolderEnabled => false;

        /// <summary>
        /// Requires Windows 10 or later. Any failure is logged and not rethrown, so the install run
        /// still finishes.
        /// </summary>
        protected virtual void ProvideAccessToControlledFolder()
        {
            if (!IsAccessToControlledFolderEnabled || WindowsVersionHelper.Version < WindowsVersion.Windows10)
            {
                return;
            }
            
            try
            {
                var executables = ListExecutableForControlledFolderAccess();

                // The property pattern accepts only a non-null list with at least one entry.
                if (executables is { Count: > 0 })
                {
                    IControlledAccessService service = new RegistryService(Log);
                    service.AllowAccessToControlledFolders(executables);
                    Log?.Info("Access to controlled folder performed");
                }
                else
                {
                    Log?.Info("Skipping access to controlled folder: No executables provided");
                }
            }
            catch (Exception exception)
            {
                Log?.Error("Error while allowing access to controlled folder", exception);
            }
        }

        /// <summary>
        /// By default the list holds only the running executable's path; Path.Combine with a single
        /// argument returns that path unchanged.
        /// </summary>
        protected virtual IList<string> ListExecutableForControlledFolderAccess()
        {
            var executables = new List<string>();

            executables.Add(Path.Combine(Process.GetCurrentProcess().MainModule.FileName));

            return executables;
        }
    }
}
