/*
 * Distinguishes an Added event from a Removed event; by declaration order Added is 0 and Removed
 * is 1.
 */
namespace PrinoTia
{
    public enum ViewModelEventEnum
    {
        Added,
        Removed
    }
}
