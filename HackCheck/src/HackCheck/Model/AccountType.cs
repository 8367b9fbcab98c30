namespace HackCheck.Model
{
    /// <summary>
    /// Checks if a string is an email or a telephone number
    /// </summary>
    public enum AccountType
    {
        /// <summary>
        /// Email is 0, so the default AccountType is Email.
        /// </summary>
        Email,
        Telephone
    }
}
