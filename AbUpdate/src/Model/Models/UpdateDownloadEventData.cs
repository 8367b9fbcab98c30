/*
 * Snapshot of one download step that is passed to the progress callback: where the file goes,
 * progress and size, the current state and a localized error message.
 */
using AbUpdate.Model.Enums;

namespace AbUpdate.Model.Models
{
    public class UpdateDownloadEventData
    {
        public string FileDestination { get; set; }

        public string FileDirectory { get; set; }

        public string FileName { get; set; }

        public double DownloadProgress { get; set; }

        public double DownloadSize { get; set; }

        public string LocalizedErrorMessage { get; set; }

        public UpdateDownloadState UpdateDownloadState { get; set; }
    }
}
