using MinoDor.Model.Interfaces;

namespace MinoDor.Model.TrialScreen
{
    /// <summary>
    /// Parameter of the trial screens: the trial's length and days left, and the translation and
    /// resource keys of its texts and four features. A key left null takes the screen's default.
    /// </summary>
    public class TrialScreenParameter : ScreenParameterBase, IPriceInformation
    {
        public int MaxDays { get; set; }
        public int DaysLeft { get; set; }

        public string Feature1Key { get; set; }
        public string Feature2Key { get; set; }
        public string Feature3Key { get; set; }
        public string Feature4Key { get; set; }

        public string Feature1DescriptionKey { get; set; }
        public string Feature2DescriptionKey { get; set; }
        public string Feature3DescriptionKey { get; set; }
        public string Feature4DescriptionKey { get; set; }

        /// <summary>
        /// Resource keys of the feature icons; null shows the fallback icon.
        /// </summary>
        public string Feature1IconKey { get; set; }
        public string Feature2IconKey { get; set; }
        public string Feature3IconKey { get; set; }
        public string Feature4IconKey { get; set; }

        public string OptionalIntroductionKey { get; set; }
        public string TrialRunningIntroductionKey { get; set; }
        public string TrialOverIntroductionKey { get; set; }
        public string FunctionLimitationIntroductionKey { get; set; }

        public string OptionalTrialRunningTitleKey { get; set; }
        public string OptionalTrialOverTitleKey { get; set; }
        public string OptionalFunctionLimitationTitleKey { get; set; }
        public string OptionalNoThanksCaptionKey { get; set; }
    }
}
