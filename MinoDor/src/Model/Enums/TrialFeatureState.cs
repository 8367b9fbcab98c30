/*
 * Two states, Active and Inactive, for a trial feature.
 */
namespace MinoDor.Model.Enums
{
    public enum TrialFeatureState
    {
        Active,
        Inactive
    }
}
