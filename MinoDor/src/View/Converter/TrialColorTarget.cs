/*
 * Names the trial screen elements a color can target, from the title to the buy price.
 */
namespace MinoDor.View.Converter
{
    public enum TrialColorTarget
    {
        Title,
        MaxDays,
        DaysLeft,
        ProgressBar,
        FeatureStateBadge,
        BuyPrice
    }
}
