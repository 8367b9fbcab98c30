namespace HackCheck.Model.HaveIBeenPwned
{
    /// <summary>
    /// A breach of the obsolete MailCheckModel, with the user's ignore state.
    /// </summary>
    public class HaveIBeenPwnedDto : HaveIBeenPwnedDtoV2
    {
        public bool IgnoreEntry { get; set; }
    }
}
