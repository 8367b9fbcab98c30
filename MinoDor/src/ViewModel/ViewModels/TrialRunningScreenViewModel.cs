/*
 * Configures the trial screen shown while a trial is still running. It looks up offers and links
 * under Dialog.TrialWithin and reports running-trial telemetry actions, inheriting all other
 * behaviour.
 */
using MinoDor.Model.Pricing.Remote.Enums;
using MinoDor.Model.TrialScreen;
using AbLog.Commons.Interfaces;

namespace MinoDor.ViewModel.ViewModels
{
    public class TrialRunningScreenViewModel : TrialScreenViewModel
    {
        /// <inheritdoc />
        protected override Dialog _trialDialogType => Dialog.TrialWithin;

        /// <inheritdoc />
        public override string TelemetryClickEventAction => "trial_running_clicked";

        /// <inheritdoc />
        public override string TelemetryShownEventAction => "trial_running_shown";

        /// <inheritdoc />
        public TrialRunningScreenViewModel(TrialScreenParameter parameter, IAbLog log = null) : base(parameter, log)
        {
        }
    }
}
