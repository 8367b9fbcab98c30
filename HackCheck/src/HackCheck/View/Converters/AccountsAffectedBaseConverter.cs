namespace HackCheck.View.Converters
{
    /// <summary>
    /// Base of the converters that choose a look by whether an account is affected by breaches.
    /// </summary>
    public abstract class AccountsAffectedBaseConverter
    {
    }
}
