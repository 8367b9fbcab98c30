/*
 * Window that hosts the license screen. It builds a LicenseScreenViewModel from the parameter and
 * closes itself when that view model raises OnClose. Once the embedded screen has loaded, it fits
 * its size to that screen and records a telemetry event, which differs for the first-time-discount
 * variant.
 */
using System;
using System.Windows;
using AbLog.Commons.Interfaces;
using MinoDor.Model.LicenseScreen;
using MinoDor.ViewModel.ViewModels;

namespace MinoDor.View.Controls.LicenseScreen
{
    /// <summary>
    /// Interaction logic for LicenseScreenWindow.xaml
    /// </summary>
    public partial class LicenseScreenWindow
    {
        /// <summary>
        /// The license screen view model of this window
        /// </summary>
        public LicenseScreenViewModel LicenseScreenViewModel { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        public LicenseScreenWindow(LicenseScreenParameter parameter, bool firstTimeDiscount = false, IAbLog? log = null)
        {
            // The window starts at the largest possible size, and LicenseScreen_OnLoaded later
            // fits it to the content.
            Width = int.MaxValue;
            Height = int.MaxValue;

            LicenseScreenViewModel = new LicenseScreenViewModel(parameter, log, firstTimeDiscount);
            LicenseScreenViewModel.OnClose += ViewModelOnClose;

            InitializeComponent();


            // Only CenterScreen is taken from the parameter; any other value keeps the window's
            // default location.
            if (parameter?.WindowStartupLocation == WindowStartupLocation.CenterScreen)
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        private void ViewModelOnClose(object sender, EventArgs e)
        {
            Close();
        }

        private void LicenseScreen_OnLoaded(object sender, RoutedEventArgs e)
        {
            AlbeLix.Helper.WindowHelper.ResizeToContent(this, LicenseScreen, false); // Requires being loaded first
            AbTelemetry.AbTelemetryFacade.AddLocalEventTelemetry("limitation_screens", LicenseScreenViewModel.FirstTimeDiscount ? "license_firsttime_shown" : "license_shown", true);
        }
    }
}
