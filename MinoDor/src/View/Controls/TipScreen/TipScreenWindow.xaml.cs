using System;
using System.Windows;
using AbLog.Commons.Interfaces;
using AbTelemetry;
using MinoDor.Model;
using MinoDor.Model.TipScreen;
using MinoDor.ViewModel.ViewModels;

namespace MinoDor.View.Controls.TipScreen
{
    /// <summary>
    /// Interaction logic for TipScreenWindow.xaml
    /// </summary>
    public partial class TipScreenWindow
    {
        /// <summary>
        /// The tip screen view model of this window
        /// </summary>
        public TipScreenViewModel TipScreenViewModel { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        public TipScreenWindow(TipScreenParameter parameter, IAbLog log = null)
        {
            // The XAML binds to this get-only property by element name, so it is set before
            // InitializeComponent.
            TipScreenViewModel = new TipScreenViewModel(parameter, log);
            TipScreenViewModel.OnClose += ViewModelOnClose;

            InitializeComponent();
        }

        private void ViewModelOnClose(object sender, EventArgs e)
        {
            Close();
        }

        private void Window_OnLoaded(object sender, RoutedEventArgs e)
        {
            AbTelemetryFacade.AddLocalEventTelemetry(TelemetryStringConstants.TipTrialScreenEventCategory, TelemetryStringConstants.TipShown, true);
        }
    }
}
