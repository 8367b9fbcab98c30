/*
 * Acts as the root view model for the main window. It builds the child view models that take it as
 * parent, creates the scanner fed by the main view model, and tracks which named view is shown.
 * Scans start on background tasks whose faults go to the log rather than being awaited. Every view
 * switch passes through ShowView, which records the view's position in the name list, sets
 * SelectedView, creates the main window if none exists and brings it to the front. The toggle
 * commands use that recorded position to decide whether to return to the overview or open their
 * own view.
 */
using AlbeLix.Commands;
using AlbeLix.Extensions;
using AlbeLix.Extensions.System.Threading.Tasks;
using AlbeLix.Helper;
using AlbeLix.Models;
using AlbeLix.ViewModels;
using MinoDor;
using AbLog.Commons.Interfaces;
using HackCheck.Model;
using HackCheck.View.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Effects;

namespace HackCheck.ViewModel.ViewModels
{
    public class HackCheckBaseViewModel : BaseViewModel
    {
        /// <summary>
        /// The order of names matters: the Show methods pick entries by position (0 overview, 1
        /// settings, 2 details, 3 dev view, 4 first account), and the toggle commands compare the
        /// current index against positions 1 and 3.
        /// </summary>
        private readonly List<string> _views = new List<string>
        {
            "Overview",
            "Settings",
            "Details",
            "DevView",
            "CreateFirstAccount"
        };
        private readonly IAbLog _log;
        private readonly Scanner _scanner;

        private Effect _panelEffect;
        private int _currentViewIndex;
        private string _selectedView;

        public static string SupportLink => "https://support.example";

        public string SelectedView
        {
            get => _selectedView;
            set => SetProperty(ref _selectedView, value); 
        }
        public Effect PanelEffect
        {
            get => _panelEffect;
            set => SetProperty(ref _panelEffect, value);
        }
        public bool IsDebug { get; }

        public MainViewModel MainViewModel { get; }

        public AccountDetailsViewModel AccountDetailsViewModel { get; }

        public InternalPopupViewModel InternalPopupViewModel { get; }

        public SettingsViewModel SettingsViewModel { get; }

        public ICommand CloseCommand { get; }

        public ICommand MinimizeCommand { get; }

        public ICommand OpenSupportWebsiteCommand { get; }

        public ICommand ShowCreateFirstAccountCommand { get; }

        public ICommand ToggleDevViewCommand { get; }

        public ICommand ToggleSettingsCommand { get; }

        public bool IsLanvenex => App.IsLanvenex;

        public bool IsPromotionVersion => AbstractApplication.AppInformation.Purpose == Purpose.Promotion;

        public string Title => App.AppTitle;

        /// <summary>
        /// Child view models are built before the scanner because it takes MainViewModel. The start
        /// view depends on whether any accounts to check exist, so an empty list opens the
        /// first-account view instead of the overview.
        /// </summary>
        public HackCheckBaseViewModel(IAbLog log)
        {
            _log = log;
            IsDebug = AbstractApplication.AppInformation.DebugMode;

            MainViewModel = new MainViewModel(_log, this);
            AccountDetailsViewModel = new AccountDetailsViewModel(_log, this);
            InternalPopupViewModel = new InternalPopupViewModel(_log, this);
            SettingsViewModel = new SettingsViewModel(_log, this);

            _scanner = new Scanner(_log, MainViewModel, IsLanvenex);

            CloseCommand = new RelayCommand(Close);
            MinimizeCommand = new RelayCommand(Minimize);
            OpenSupportWebsiteCommand = new RelayCommand(OpenSupportWebsite);
            ShowCreateFirstAccountCommand = new RelayCommand((x) => ShowCreateFirstAccount());
            ToggleDevViewCommand = new RelayCommand(ToggleDevView);
            ToggleSettingsCommand = new RelayCommand(ToggleSettings);

            SelectedView = MainViewModel.AccountsToCheck.Any() ? "Overview" : "CreateFirstAccount";
        }

        /// <summary>
        /// StartNew with an async lambda returns a task of a task. Unwrap yields the inner task, so
        /// exceptions thrown inside the scan reach LogExceptions instead of being lost. The method
        /// returns at once without waiting for the scan, and the methods below follow the same
        /// pattern.
        /// </summary>
        public void InitScan()
        {
            Task.Factory.StartNew(async () =>
            {
                await _scanner.StartScanning();
            }).Unwrap().LogExceptions(_log);
        }

        public void PerformOneTimeScan()
        {
            Task.Factory.StartNew(async () =>
            {
                await _scanner.StartOneTimeScan();
            }).Unwrap().LogExceptions(_log);
        }

        /// <summary>
        /// Starts the repeating scan for one account on a background task. The true argument is
        /// passed to the scanner unchanged.
        /// </summary>
        public void InitScanForAccount(MailViewModel mailViewModel)
        {
            Task.Factory.StartNew(async () =>
            {
                await _scanner.InitializeScanLoopForAccount(_log, mailViewModel, true);
            }).Unwrap().LogExceptions(_log);
        }

        public void PerformOneTimeScanForAccount(MailViewModel mailViewModel)
        {
            Task.Factory.StartNew(async () =>
            {
                await _scanner.InitializeOneTimeScanForAccount(_log, mailViewModel, true);
            }).Unwrap().LogExceptions(_log);
        }

        /// <summary>
        /// Cancellation is keyed by the account's email address, so the scanner is asked to stop
        /// whatever it runs under that address.
        /// </summary>
        public void CancelTaskByAccount(MailViewModel mailViewModel)
        {
            _scanner?.CancelTaskByMail(mailViewModel.Email);
        }

        /// <summary>
        /// The account is set before the view switch so the details view shows the chosen account
        /// as soon as it appears.
        /// </summary>
        public void ShowDetails(MailViewModel model)
        {
            AccountDetailsViewModel.SetAccount(model);
            ShowView(_views[2]);
        }

        public void ShowCreateFirstAccount()
        {
            ShowView(_views[4]);
        }

        /// <summary>
        /// Falls back to the first-account view when there are no accounts. With an empty list,
        /// toggling off settings or the dev view therefore lands there rather than on the overview.
        /// </summary>
        public void ShowOverview()
        {
            if (MainViewModel.AccountsToCheck.Any())
                ShowView(_views[0]);
            else
                ShowView(_views[4]);
        }

        private void ShowDevView()
        {
            ShowView(_views[3]);
        }

        public void ShowSettings()
        {
            ShowView(_views[1]);
        }

        /// <summary>
        /// A window is created only when none is found. It gets this view model as its DataContext
        /// and becomes the application's main window. Once a window exists, a handler is attached
        /// that shows the trial screen after the window renders, and then the window is brought
        /// forward.
        /// </summary>
        public void ShowView(string view)
        {
            SetIndexForViewConst(view);

            var mw = GetMainWindow();
            if (mw == null && !IsWindowOpen())
            {
                _log?.Debug("View is not there yet, or not opened");

                mw = new MainWindow
                {
                    DataContext = this
                };
                Application.Current.MainWindow = mw;
            }

            if (mw != null)
            {
                mw.ContentRendered += (sender, args) =>
                {
                    ShowTrialScreen();
                };

                BringMainWindowToFront(mw);
            }
        }

        /// <summary>
        /// Sets a Gaussian blur of radius 30 on the panel, or removes the effect when toggle is
        /// false. Bound views pick up the change through the property notification.
        /// </summary>
        public void ToggleBackgroundBlur(bool toggle)
        {
            PanelEffect = toggle
                ? new BlurEffect { KernelType = KernelType.Gaussian, Radius = 30 }
                : null;
        }

        /// <summary>
        /// Hides the main window instead of closing it: the window is minimized, collapsed and
        /// taken off the taskbar. It stays alive, so BringMainWindowToFront can show it again.
        /// </summary>
        private void Close(object obj)
        {
            Application.Current.MainWindow.WindowState = WindowState.Minimized;
            Application.Current.MainWindow.Visibility = Visibility.Collapsed;
            Application.Current.MainWindow.ShowInTaskbar = false;
        }

        /// <summary>
        /// The command parameter must be a Window; any other value does nothing.
        /// </summary>
        private void Minimize(object obj)
        {
            if (obj is Window window)
            {
                window.WindowState = WindowState.Minimized;
            }
        }

        /// <summary>
        /// Position 3 is the dev view, so using the command while that view is shown returns to the
        /// overview.
        /// </summary>
        private void ToggleDevView(object obj)
        {
            if (_currentViewIndex == 3)
                ShowOverview();
            else
                ShowDevView();
        }

        private void ToggleSettings(object obj)
        {
            if (_currentViewIndex == 1)
                ShowOverview();
            else
                ShowSettings();
        }

        private void OpenSupportWebsite(object obj)
        {
            InternetHelper.OpenUrl(SupportLink);
        }

        /// <summary>
        /// Checks every open window of the application for one of type MainWindow.
        /// </summary>
        private bool IsWindowOpen()
        {
            foreach (var item in Application.Current.Windows)
            {
                if (item is MainWindow)
                {
                    _log?.Debug("We have a main window");
                    return true;
                }
            }
            _log?.Debug("We have no main window");
            return false;
        }

        private MainWindow GetMainWindow()
        {
            foreach (var item in Application.Current.Windows)
            {
                if (item is MainWindow mw)
                {
                    _log?.Debug("We have a main window");
                    return mw;
                }
            }
            return null;
        }

        /// <summary>
        /// Runs on the dispatcher at Send priority, the highest, so callers on other threads can
        /// use it. It undoes what Close set (taskbar, visibility, minimized state) before
        /// activating and restoring the window.
        /// </summary>
        private void BringMainWindowToFront(MainWindow mw)
        {
            Application.Current?.Dispatcher.Invoke(() =>
            {
                mw.ShowInTaskbar = true;
                mw.Visibility = Visibility.Visible;
                mw.Show();
                mw.Activate();
                if (mw.WindowState == WindowState.Minimized)
                {
                    mw.WindowState = WindowState.Normal;
                }
                SystemCommands.RestoreWindow(mw);
            }, System.Windows.Threading.DispatcherPriority.Send);
        }

        /// <summary>
        /// Passes false to the application's trial screen method; what that argument means is
        /// decided there.
        /// </summary>
        private void ShowTrialScreen()
        {
            ((App)Application.Current).ShowTrialScreenFromExternal(false);
        }

        private void SetIndexForViewConst(string view)
        {
            // The view must be one of the names above. An unknown name gives index -1, and
            // indexing with it throws ArgumentOutOfRangeException.
            // This index is what ToggleDevView and ToggleSettings compare against to decide
            // whether to close or open their view.
            _currentViewIndex = _views.FindIndex(item => item == view);
            SelectedView = _views[_currentViewIndex];
        }
    }
}
