/*
 * Configures the trial screen for a locked function. Offers and links are looked up under
 * Dialog.TrialFunctionUpgrade, which also makes the base class prefer the function-limitation
 * title and introduction keys while the trial runs. The feature intro uses its own translation
 * key, and telemetry reports function-limitation actions.
 */
using MinoDor.Model.Pricing.Remote.Enums;
using MinoDor.Model.TrialScreen;
using AbLog.Commons.Interfaces;

namespace MinoDor.ViewModel.ViewModels
{
    public class TrialFunctionLimitationScreenViewModel : TrialScreenViewModel
    {
        /// <inheritdoc />
        protected override Dialog _trialDialogType => Dialog.TrialFunctionUpgrade;

        /// <inheritdoc />
        protected override string _featureIntroKey => "MinoDor.TrialFunctionLimitationScreen.AdvantagesParagraphFallback";

        /// <inheritdoc />
        public override string TelemetryClickEventAction => "tiptrial_functionlimitation_clicked";

        /// <inheritdoc />
        public override string TelemetryShownEventAction => "tiptrial_functionlimitation_shown";

        /// <inheritdoc />
        public TrialFunctionLimitationScreenViewModel(TrialScreenParameter parameter, IAbLog log = null)
            : base(parameter, log)
        {
        }
    }
}
