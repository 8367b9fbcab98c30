using AlbeLix.Models;
using AbUpdate.Model.Models;
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace AbUpdate.Model.Interfaces
{
    public interface IAbUpdateManager
    {
        /// <summary>
        /// Asks the update server whether a newer version of the program exists.
        /// </summary>
        Task<UpdateCheckResult> CheckForUpdateAsync(
            AppInformation appInformation,
            CultureInfo language,
            bool debug);

        /// <summary>
        /// Downloads the update and unpacks it, reporting each step to progressCallback.
        /// </summary>
        Task RetrieveUpdateAsync(
            AppInformation appInformation,
            CultureInfo language,
            bool debug,
            Action<UpdateDownloadEventData> progressCallback);
    }
}
