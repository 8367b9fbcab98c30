/*
 * Configures the trial screen shown once a trial is over, choosing between a regular expiry and a
 * first-time-discount variant. The constructor flag fixes the dialog type used for offer lookup
 * and links, together with the matching click and shown telemetry actions.
 */
using System.Windows;
using MinoDor.Model.Enums;
using MinoDor.Model.Pricing.Remote.Enums;
using MinoDor.Model.TrialScreen;
using AbLanguage.Model;
using AbLog.Commons.Interfaces;

namespace MinoDor.ViewModel.ViewModels
{
    public class TrialOverScreenViewModel : TrialScreenViewModel
    {
        /// <inheritdoc />
        protected override Dialog _trialDialogType { get; }

        /// <inheritdoc />
        public override string TelemetryClickEventAction { get; }

        /// <inheritdoc />
        public override string TelemetryShownEventAction { get; }

        /// <inheritdoc />
        public TrialOverScreenViewModel(TrialScreenParameter parameter, IAbLog log = null, bool firstTimeDiscount = false)
            : base(parameter, log)
        {
            // true gives Dialog.TrialFirstTimeDiscount with the "firsttime" actions; false gives
            // Dialog.TrialExpired with the plain ones.
            _trialDialogType = firstTimeDiscount ? Dialog.TrialFirstTimeDiscount : Dialog.TrialExpired;
            TelemetryClickEventAction = firstTimeDiscount ? "trial_over_firsttime_clicked" : "trial_over_clicked";
            TelemetryShownEventAction = firstTimeDiscount ? "trial_over_firsttime_shown" : "trial_over_shown";
        }
    }
}
