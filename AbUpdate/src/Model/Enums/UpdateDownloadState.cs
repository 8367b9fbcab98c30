/*
 * Lists the states an update download can be in; a value travels in
 * UpdateDownloadEventData.UpdateDownloadState to the Action<UpdateDownloadEventData> callback of
 * RetrieveUpdateAsync.
 */
namespace AbUpdate.Model.Enums
{
    /// <summary>
    /// Where the download of an update stands.
    /// </summary>
    public enum UpdateDownloadState
    {
        Downloading,
        Finished,
        Stopped,
        Error,
        NotFound,
        NotReachable,
        ChecksumError,
        DownloadUpdateAvailability,
        DownloadProgress,
        Download,
        DownloadCanceled,
        DownloadError,
        DownloadedAvailability,
        DownloadChecksumValidation,
        DownloadChecksumValidated,
        DownloadExtracting,
        DownloadExtracted,
        DownloadTerminate
    }
}
