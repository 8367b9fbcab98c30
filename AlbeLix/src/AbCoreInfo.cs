namespace AlbeLix
{
    /// <summary>
    /// Version information of the shared core library, sent to the servers with every request.
    /// </summary>
    public static class AbCoreInfo
    {
        public static string VersionFormatted => typeof(AbCoreInfo).Assembly.GetName().Version.ToString(3);
    }
}
