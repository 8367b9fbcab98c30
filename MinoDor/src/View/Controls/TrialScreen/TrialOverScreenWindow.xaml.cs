using System;
using System.Windows;
using AbLog.Commons.Interfaces;
using AbTelemetry;
using MinoDor.Model;
using MinoDor.Model.TrialScreen;
using MinoDor.ViewModel.ViewModels;

namespace MinoDor.View.Controls.TrialScreen
{
    /// <summary>
    /// Interaction logic for TrialOverScreenWindow.xaml
    /// </summary>
    public partial class TrialOverScreenWindow
    {
        /// <summary>
        /// The trial-over view model of this window
        /// </summary>
        public TrialOverScreenViewModel TrialOverScreenViewModel { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        public TrialOverScreenWindow(TrialScreenParameter parameter, bool firstTimeDiscount = false, IAbLog log = null)
        {
            // The XAML binds to this get-only property by element name, so it is set before
            // InitializeComponent.
            TrialOverScreenViewModel = new TrialOverScreenViewModel(parameter, log, firstTimeDiscount);
            TrialOverScreenViewModel.OnClose += ViewModelOnClose;

            InitializeComponent();
        }

        private void ViewModelOnClose(object sender, EventArgs e)
        {
            Close();
        }

        private void Window_OnLoaded(object sender, RoutedEventArgs e)
        {
            AbTelemetryFacade.AddLocalEventTelemetry(TelemetryStringConstants.TipTrialScreenEventCategory, TrialOverScreenViewModel.TelemetryShownEventAction, TrialOverScreenViewModel.TelemetryEventLabel);
        }
    }
}
