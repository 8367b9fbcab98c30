/*
 * Holds a shared default notification duration value for the model code.
 */
namespace HackCheck.Model
{
    static class Constants
    {
        internal static int DefaultNotificationDuration = 5000;
    }
}
