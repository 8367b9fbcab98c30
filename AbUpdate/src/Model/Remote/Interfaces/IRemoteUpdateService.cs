/*
 * Synchronous update operations: one asks the server whether an update exists, and the other
 * downloads it and reports each step to downloadCallback.
 */
using AlbeLix.Models;
using AbUpdate.Model.Models;
using System;
using System.Globalization;

namespace AbUpdate.Model.Remote.Interfaces
{
    public interface IRemoteUpdateService
    {
        UpdateCheckResult CheckForUpdate(AppInformation appInformation, CultureInfo cultureInfo, bool debug);

        void DownloadUpdate(
            AppInformation appInformation,
            CultureInfo cultureInfo,
            bool debug,
            Action<UpdateDownloadEventData> downloadCallback);
    }
}
