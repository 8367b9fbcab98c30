namespace HackCheck.Model
{
    /// <summary>
    /// Is the info diverse, financial, personal data or email information
    /// </summary>
    public enum DataCategory
    {
        /// <summary>
        /// The numbers are explicit, so reordering the members keeps every value.
        /// </summary>
        Diverse = 0,
        Financial = 1,
        Personal = 2,
        Email = 3,
        Password = 4,
        Username = 5,
    }
}
