/*
 * Event name strings for telemetry from the limitation and trial screens, grouped under one
 * category. There are seven screens, each with a Shown constant and a Clicked constant that share
 * a prefix. The string values are lowercase snake case and end in "_shown" or "_clicked" to match.
 */
namespace MinoDor.Model
{
    public static class TelemetryStringConstants
    {
        // Category to differentiate limitation events
        public const string TipTrialScreenEventCategory = "limitation_screens";

        // Event definitions
        public const string TipTrialFunctionLimitationShown = "tiptrial_functionlimitation_shown";
        public const string TipTrialFunctionLimitationClicked = "tiptrial_functionlimitation_clicked";

        /// <summary>
        /// Changing a string value changes the event name; renaming the constant does not.
        /// </summary>
        public const string TrialRunningShown = "trial_running_shown";
        public const string TrialRunningClicked = "trial_running_clicked";

        public const string TrialOverFirstTimeShown = "trial_over_firsttime_shown";
        public const string TrialOverFirstTimeClicked = "trial_over_firsttime_clicked";

        public const string TrialOverShown = "trial_over_shown";
        public const string TrialOverClicked = "trial_over_clicked";

        public const string TipShown = "tip_shown";
        public const string TipClicked = "tip_clicked";

        public const string LicenseShown = "license_shown";
        public const string LicenseClicked = "license_clicked";

        public const string LicenseFirstTimeShown = "license_firsttime_shown";
        public const string LicenseFirstTimeClicked = "license_firsttime_clicked";
    }
}
