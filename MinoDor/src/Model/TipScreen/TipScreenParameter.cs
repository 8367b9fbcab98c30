using MinoDor.Model.Interfaces;

namespace MinoDor.Model.TipScreen
{
    /// <summary>
    /// Parameter of the tip screens: up to three features and whether a testimonial is shown.
    /// </summary>
    public class TipScreenParameter : ScreenParameterBase, IPriceInformation
    {
        public string Feature1Key { get; set; }
        public string Feature2Key { get; set; }
        public string Feature3Key { get; set; }

        /// <summary>
        /// Label of the telemetry event sent when the function limitation screen's buy button is clicked.
        /// </summary>
        public string FunctionLimitationTelemetryKey { get; set; }

        public bool ShowTestimonial { get; set; }
    }
}
