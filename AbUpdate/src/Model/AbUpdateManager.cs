/*
 * Runs the remote update service's blocking check and download calls on the thread pool, and
 * post-processes a finished download. Every report from a download passes through one callback. On
 * the Finished state, that callback first unpacks a .zip archive into its own directory and
 * verifies that each entry landed on disk. It then forwards the same event data to the caller, so
 * a failed unpack reaches the caller as an Error state. Entry paths are resolved against the
 * target directory and rejected if they would leave it.
 */
using AlbeLix.Models;
using AbLog.Commons.Interfaces;
using AbUpdate.Model.Enums;
using AbUpdate.Model.Helper;
using AbUpdate.Model.Interfaces;
using AbUpdate.Model.Models;
using AbUpdate.Model.Remote.Interfaces;
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

namespace AbUpdate.Model
{
    public class AbUpdateManager : IAbUpdateManager
    {
        private readonly IRemoteUpdateService _remoteUpdateService;

        private readonly IAbLog _logger;

        public AbUpdateManager(
            IAbLog logger,
            IRemoteUpdateService remoteUpdateService)
        {
            logger.ThrowIfNull(nameof(logger));
            remoteUpdateService.ThrowIfNull(nameof(remoteUpdateService));

            _remoteUpdateService = remoteUpdateService;
            _logger = logger;
        }

        public async Task<UpdateCheckResult> CheckForUpdateAsync(
            AppInformation appInformation,
            CultureInfo language,
            bool debug)
        {
            // StartNew moves the blocking service call off the caller's thread, and
            // ConfigureAwait(false) lets the continuation resume on any thread instead of the
            // caller's synchronization context.
            return await Task<UpdateCheckResult>
                .Factory
                .StartNew(() => _remoteUpdateService.CheckForUpdate(appInformation, language, debug))
                .ConfigureAwait(false);
        }

        public async Task RetrieveUpdateAsync(
            AppInformation appInformation,
            CultureInfo language,
            bool debug,
            Action<UpdateDownloadEventData> progressCallback)
        {
            // Downloads are implemented as tasks.

            await Task
                .Factory
                .StartNew(() =>
                {
                    // Every report from the service, progress or stop, passes through the lambda
                    // below before reaching the caller.
                    _remoteUpdateService
                        .DownloadUpdate(appInformation, language, debug, data =>
                        {
                            // Unzipping runs before the caller is notified so that UnzipFile can
                            // switch this same event data to Error, and the caller then sees that
                            // outcome instead of Finished.
                            switch (data.UpdateDownloadState)
                            {
                                case UpdateDownloadState.Finished:
                                    UnzipFile(data);
                                    break;
                            }

                            progressCallback.Invoke(data);
                        });
                })
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Replaces the download directory's contents with the archive's entries. An IOException
        /// during extraction, including an entry that resolves outside the directory, stops
        /// extraction and keeps the archive. A failed check of the extracted files cleans the
        /// directory again and marks the event data as Error, and so does a corrupt archive
        /// reported as InvalidDataException.
        /// </summary>
        private void UnzipFile(UpdateDownloadEventData itemData)
        {
            // If not zip file then do nothing!
            if (!itemData.FileName.EndsWith(".zip"))
                return;

            // Remove all files
            CleanDownloadDirectory(itemData);
            var retVal = true;

            try
            {
                using (var zipArchive = ZipFile.Open(itemData.FileDestination, ZipArchiveMode.Read))
                {
                    try
                    {
                        foreach (var entry in zipArchive.Entries)
                        {
                            var sEntryFullName = entry.FullName;
                            // Zip directory entries end in "/", so for example "bin/" is trimmed
                            // to "bin" before being resolved.
                            if (sEntryFullName.EndsWith("/"))
                            {
                                //It is a directory;
                                sEntryFullName = sEntryFullName.Substring(0, sEntryFullName.Length - 1);
                                // Create that directory if it doesn't already exist.
                                Directory.CreateDirectory(GetEntryPath(itemData.FileDirectory, sEntryFullName));
                            }
                            else
                            {
                                // ExtractToFile is called without overwrite, so it relies on the
                                // earlier cleanup; a leftover file at the same path would throw an
                                // IOException here.
                                entry.ExtractToFile(GetEntryPath(itemData.FileDirectory, sEntryFullName));
                            }
                        }
                    }
                    catch(IOException io)
                    {
                        _logger.Error("Error while extracting update file. Message: " + io.Message);
                        retVal = false;
                    }
                }

                // Validation runs even after an extraction error; it reopens the archive and
                // returns false at the first entry missing on disk.
                if (!ValidateUnpackedZip(itemData))
                {
                    _logger.Error("Invalid extraction of download: "+itemData.FileName);
                    CleanDownloadDirectory(itemData);
                    itemData.UpdateDownloadState = UpdateDownloadState.Error;
                }

                if(retVal) // Only execute when no exception occurred
                    File.Delete(itemData.FileDestination);
            }
            catch (InvalidDataException invalidDataException)
            {
                // ZipFile.Open throws InvalidDataException when the file is not a readable zip
                // archive.
                _logger.Error("Could not unzip " + itemData.FileDestination);
                _logger.Error(invalidDataException);
                itemData.UpdateDownloadState = UpdateDownloadState.Error;
            }
        }

        /// <summary>
        /// Checks that each archive entry exists at its resolved path under FileDirectory,
        /// directories as directories and files as files, stopping at the first miss. Only
        /// existence is checked, not content. A path that resolves outside the directory raises
        /// IOException, which also yields false.
        /// </summary>
        private bool ValidateUnpackedZip(UpdateDownloadEventData itemData)
        {
            var retVal = true;
            using (var zipArchive = ZipFile.Open(itemData.FileDestination, ZipArchiveMode.Read))
            {
                try
                {
                    foreach (var entry in zipArchive.Entries)
                    {
                        var sEntryFullName = entry.FullName;
                        if (sEntryFullName.EndsWith("/"))
                        {
                            //It is a directory;
                            sEntryFullName = sEntryFullName.Substring(0, sEntryFullName.Length - 1);

                            if (!Directory.Exists(GetEntryPath(itemData.FileDirectory, sEntryFullName)))
                            {
                                retVal = false;
                                break;
                            }
                        }
                        else
                        {
                            if (!File.Exists(GetEntryPath(itemData.FileDirectory, sEntryFullName)))
                            {
                                retVal = false;
                                break;
                            }
                        }
                    }
                }
                catch(IOException io)
                {
                    _logger.Error("Error while validating unzipped download. Message: "+io.Message);
                    retVal = false;
                }
            }


            return retVal;
        }

        /// <summary>
        /// Resolves an entry name under a base directory and throws IOException if the result lies
        /// outside it, comparing without regard to case. The base gets a trailing separator so the
        /// prefix test is exact. With base C:\dl\, an entry ..\x resolves to C:\x and throws, and a
        /// sibling path C:\dl2\a does not match C:\dl\ either.
        /// </summary>
        private static string GetEntryPath(string baseDirectory, string entryName)
        {
            var basePath = Path.GetFullPath(baseDirectory);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;

            var fullPath = Path.GetFullPath(Path.Combine(basePath, entryName));
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                throw new IOException("Archive entry is outside the target directory: " + entryName);

            return fullPath;
        }

        /// <summary>
        /// Deletes every file in FileDirectory except the one whose full name equals
        /// FileDestination, then deletes every subdirectory recursively. A null item, a blank
        /// directory or a directory that does not exist makes this a no-op.
        /// </summary>
        private static void CleanDownloadDirectory(
            UpdateDownloadEventData itemData)
        {
            if (string.IsNullOrWhiteSpace(itemData?.FileDirectory) || !Directory.Exists(itemData.FileDirectory))
                return;

            var directoryInfo = new DirectoryInfo(itemData.FileDirectory);
            foreach (var fileInfo in directoryInfo.GetFiles())
            {
                if (!fileInfo.FullName.Equals(itemData.FileDestination))
                    fileInfo.Delete();
            }
            foreach (var dir in directoryInfo.GetDirectories())
                dir.Delete(true);
        }
    }
}
