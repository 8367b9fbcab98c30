namespace AbUpdate.Model.Enums
{
    /// <summary>
    /// How an update is to be installed: downloaded by the program itself, or by the user from the given address.
    /// </summary>
    public enum UpdateType
    {
        DirectDownload,
        Redirect
    }
}
