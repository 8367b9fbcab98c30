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
    /// Interaction logic for TrialRunningScreenWindow.xaml
    /// </summary>
    public partial class TrialRunningScreenWindow
    {
        /// <summary>
        /// The trial-running view model of this window
        /// </summary>
        public TrialRunningScreenViewModel TrialRunningScreenViewModel { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        public TrialRunningScreenWindow(TrialScreenParameter parameter, IAbLog log = null)
        {
            // The XAML binds to this get-only property by element name, so it is set before
            // InitializeComponent.
            TrialRunningScreenViewModel = new TrialRunningScreenViewModel(parameter, log);
            TrialRunningScreenViewModel.OnClose += ViewModelOnClose;

            InitializeComponent();
        }

        private void ViewModelOnClose(object sender, EventArgs e)
        {
            Close();
        }

        private void Window_OnLoaded(object sender, RoutedEventArgs e)
        {
            AbTelemetryFacade.AddLocalEventTelemetry(TelemetryStringConstants.TipTrialScreenEventCategory, TrialRunningScreenViewModel.TelemetryShownEventAction, TrialRunningScreenViewModel.TelemetryEventLabel);
        }
    }
}
