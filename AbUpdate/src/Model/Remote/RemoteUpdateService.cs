/*
 * Queries the update server for a newer version of an app and downloads it. The check and the
 * download build the same route and query values and send them through the endpoint. The check
 * reads the reply's "data" JSON as a node tree and uses the first update entry. The download
 * deserializes that JSON into typed objects, picks the entry whose product id matches the app and
 * takes its URL. A download resumes from a per-URL ".state" file when one exists, and the item's
 * stop event and progress reports are turned into UpdateDownloadEventData callbacks.
 */
using AlbeLix.Models;
using DraneRia.Core;
using DraneRia.Data;
using AbLog.Commons.Interfaces;
using AbUpdate.Model.Enums;
using AbUpdate.Model.Models;
using AbUpdate.Model.Remote.Interfaces;
using System;
using System.Text.Json;
using System.ComponentModel;
using System.Globalization;
using AbUpdate.Model.Helper;
using System.Text.Json.Nodes;
using AlbeLix.Models.Remote.Models;
using System.IO;
using System.Collections.Generic;

namespace AbUpdate.Model.Remote
{
    public class RemoteUpdateService : IRemoteUpdateService
    {
        private readonly IRemoteUpdateEndpoint _remoteUpdateEndpoint;

        private readonly IAbLog _logger;

        private readonly string _downloadDirectory;

        /// <summary>
        /// Holds the last path segment of the most recent download URL. It is overwritten by each
        /// download call and names both the leftover file to delete and the state file.
        /// </summary>
        private string _downloadStateFileName;

        public RemoteUpdateService(
            IAbLog logger,
            IRemoteUpdateEndpoint remoteUpdateEndpoint,
            string downloadDirectory)
        {
            remoteUpdateEndpoint.ThrowIfNull(nameof(remoteUpdateEndpoint));
            logger.ThrowIfNull(nameof(logger));
            downloadDirectory.ThrowIfNull(nameof(downloadDirectory));

            _remoteUpdateEndpoint = remoteUpdateEndpoint;
            _logger = logger;
            _downloadDirectory = downloadDirectory;
        }

        /// <summary>
        /// Unpacks AppInformation into the overload below; the null check comes first because its
        /// properties are read immediately.
        /// </summary>
        public UpdateCheckResult CheckForUpdate(AppInformation appInformation, CultureInfo cultureInfo, bool debug)
        {
            appInformation.ThrowIfNull(nameof(appInformation));
            return CheckForUpdate(
                appInformation.AppId,
                appInformation.Version,
                appInformation.Purpose,
                appInformation.PromoTag,
                cultureInfo,
                debug);
        }

        public UpdateCheckResult CheckForUpdate(
            int appId,
            double version,
            Purpose purpose,
            string promoTag,
            CultureInfo cultureInfo,
            bool debug)
        {
            // FormattableString.Invariant keeps the version independent of culture: for app 42 at
            // version 1.5 the route is /products/42/programversions/1.5/updates, even where the
            // current culture writes 1,5.
            var route = $"/products/{appId}/programversions/{FormattableString.Invariant($"{version}")}/updates";

            // Purpose is sent as its enum name lower-cased, the language as the culture name
            // lower-cased (de-DE becomes de-de), and the promo tag as given.
            var parameters = new Dictionary<string, string>
            {
                {
                    "purpose",
                    TranslatePurpose(purpose)
                },
                {
                    "lang",
                    cultureInfo.Name.ToLowerInvariant()
                },
                {
                    "promo_tag",
                    promoTag
                }
            };

            // In debug mode the current tick count is added, so each debug request carries a
            // different value.
            if (debug)
                parameters.Add("debug", DateTime.Now.Ticks.ToString());

            var remoteEndpointRequest = new RemoteEndpointRequest(route, parameters);

            var remoteEndpointResponse = _remoteUpdateEndpoint.Request(remoteEndpointRequest);
            return ParseResponseForUpdate(appId, remoteEndpointResponse);
        }

        /// <summary>
        /// Parses the response's Data text, or logs and returns null when it is blank or invalid.
        /// The literal JSON null, which Parse returns as a null node, is also turned into an
        /// exception here so it shares the same error path.
        /// </summary>
        private JsonNode ParseDataToJsonNode(int appId, RemoteEndpointResponse remoteEndpointResponse)
        {
            if (string.IsNullOrWhiteSpace(remoteEndpointResponse.Data))
            {
                _logger.Error("No update data provided.");
                return null;
            }

            JsonNode jsonDataResponse;
            try
            {
                jsonDataResponse = JsonNode.Parse(remoteEndpointResponse.Data);
                if (jsonDataResponse == null)
                    throw new NullReferenceException();
            }
            catch (Exception e)
            {
                _logger.Error("Failed creating jsonDataResponse object", e);
                return null;
            }
            return jsonDataResponse;
        }

        private UpdateCheckResult ParseResponseForUpdate(int appId, RemoteEndpointResponse remoteEndpointResponse)
        {
            // The result starts as "no update", and every early return below hands it back in that
            // state.
            var updateCheckResult = new UpdateCheckResult
            {
                IsUpdateAvailable = false
            };
            var jsonDataResponse = ParseDataToJsonNode(appId, remoteEndpointResponse);
            if (jsonDataResponse == null)
            {
                return updateCheckResult;
            }
            try
            {
                var updates = jsonDataResponse["updates"];
                if (updates == null)
                {
                    return updateCheckResult;
                }
                // AsArray throws if "updates" is not an array; that lands in the general catch and
                // also yields no update.
                var updateArray = updates.AsArray();
                if (updateArray.Count == 0)
                {
                    return updateCheckResult;
                }
                var productUpdate = updateArray[0];

                if (productUpdate == null)
                {
                    _logger.Error("productUpdate was null.");
                    return updateCheckResult;
                }

                // A missing "product" or "productId" makes the access below throw, which the outer
                // catch turns into no update.
                var product = productUpdate["product"];

                // Only the first entry is read here, and it must belong to the requested app; a
                // first entry for another product means no update even if a later entry matches.
                if (product["productId"]!.GetValue<int>() != appId)
                {
                    _logger.Error($"ProductId didn't match. Expected: {appId} Got: {product["productId"]!.GetValue<int>()}");
                    return updateCheckResult;
                }

                updateCheckResult.UpdateVersion = productUpdate["version"]!.GetValue<double>();
                updateCheckResult.IsUpdateAvailable = true;

                // The URL comes from a separate typed parse of the same response; without a valid
                // absolute URL, the version and flag set above are reset.
                updateCheckResult.UpdateUri = ParseResponseForUpdateUri(appId, remoteEndpointResponse);
                if (updateCheckResult.UpdateUri == null)
                {
                    updateCheckResult.UpdateVersion = 0.0;
                    updateCheckResult.IsUpdateAvailable = false;
                    _logger.Error("No valid update url provided.");
                    return updateCheckResult;
                }

                try
                {
                    // An unknown or missing type throws, and this catch resets the result instead
                    // of reporting an update of unknown kind.
                    updateCheckResult.UpdateType = ParseUpdateType((string)productUpdate["type"]);
                }
                catch (Exception e)
                {
                    updateCheckResult.UpdateVersion = 0.0;
                    updateCheckResult.IsUpdateAvailable = false;
                    _logger.Error("Could not parse update type.", e);
                    return updateCheckResult;
                }
            }
            catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException rException)
            {
                _logger.Error("Could not access dynamic property.", rException);
                return updateCheckResult;
            }
            catch (Exception e)
            {
                _logger.Error("An unknown error occured while parsing.", e);
                return updateCheckResult;
            }

            return updateCheckResult;
        }

        /// <summary>
        /// Maps the server's type text without regard to case: "DownloadUpdate" gives
        /// DirectDownload and "DownloadUpdateManually" gives Redirect; anything else throws
        /// InvalidEnumArgumentException.
        /// </summary>
        private UpdateType ParseUpdateType(string type)
        {
            switch (type.ToLowerInvariant())
            {
                case "downloadupdate":
                    return UpdateType.DirectDownload;

                case "downloadupdatemanually":
                    return UpdateType.Redirect;

                default:
                    throw new InvalidEnumArgumentException(
                        "Could not parse enum type. Data: " + type);
            }
        }

        /// <summary>
        /// Sends the enum member's name in lower case.
        /// </summary>
        private string TranslatePurpose(Purpose purpose)
        {
            return purpose.ToString().ToLowerInvariant();
        }

        /// <summary>
        /// Attaches the stop handler first so it is in place when DownloadAsync starts, then starts
        /// the download with a progress handler. Each stop state becomes a new
        /// UpdateDownloadEventData carrying the item's file paths. Failure states report zero
        /// progress and size, Finished reports 100 for both, and Started reports nothing. An
        /// unlisted state throws ArgumentOutOfRangeException inside the handler.
        /// </summary>
        public void DownloadUpdate(
            IDownloadItem downloadItem,
            string downloadStateFile,
            bool debug,
            Action<UpdateDownloadEventData> downloadCallback)
        {
            downloadItem.Stopped += (sender, args) =>
            {
                switch (sender.State.State)
                {
                    case DownloadState.Error:
                        _logger.Error("Error while downloading an update. File: " + sender.DownloadData?.FileName);

                        downloadCallback.Invoke(new UpdateDownloadEventData
                        {
                            FileDestination = sender.DownloadData?.FileDestination,
                            FileDirectory = sender.DownloadData?.FileDirectory,
                            FileName = sender.DownloadData?.FileName,

                            DownloadProgress = 0.0,
                            DownloadSize = 0.0,
                            LocalizedErrorMessage = string.Empty,

                            UpdateDownloadState = UpdateDownloadState.Error
                        });
                        break;

                    case DownloadState.NotFound:
                        _logger.Error("Could not find the update to be downloaded. File: " + sender.DownloadData?.FileName);

                        downloadCallback.Invoke(new UpdateDownloadEventData
                        {
                            FileDestination = sender.DownloadData?.FileDestination,
                            FileDirectory = sender.DownloadData?.FileDirectory,
                            FileName = sender.DownloadData?.FileName,

                            DownloadProgress = 0.0,
                            DownloadSize = 0.0,
                            LocalizedErrorMessage = string.Empty,

                            UpdateDownloadState = UpdateDownloadState.NotFound
                        });
                        break;

                    case DownloadState.Stopped:
                        _logger.Info("Update download has been stopped. File: " + sender.DownloadData?.FileName);

                        downloadCallback.Invoke(new UpdateDownloadEventData
                        {
                            FileDestination = sender.DownloadData?.FileDestination,
                            FileDirectory = sender.DownloadData?.FileDirectory,
                            FileName = sender.DownloadData?.FileName,

                            DownloadProgress = 0.0,
                            DownloadSize = 0.0,
                            LocalizedErrorMessage = string.Empty,

                            UpdateDownloadState = UpdateDownloadState.Stopped
                        });
                        break;

                    case DownloadState.Finished:
                        // Removing the state file on success means the next download for this URL
                        // starts a new item instead of resuming this finished one.
                        File.Delete(downloadStateFile);

                        downloadCallback.Invoke(new UpdateDownloadEventData
                        {
                            FileDestination = sender.DownloadData?.FileDestination,
                            FileDirectory = sender.DownloadData?.FileDirectory,
                            FileName = sender.DownloadData?.FileName,

                            DownloadProgress = 100.0,
                            DownloadSize = 100.0,
                            LocalizedErrorMessage = string.Empty,

                            UpdateDownloadState = UpdateDownloadState.Finished
                        });
                        break;

                    case DownloadState.NetworkError:
                        _logger.Error("Download URL is not reachable. File: " + sender.DownloadData?.FileName);

                        downloadCallback.Invoke(new UpdateDownloadEventData
                        {
                            FileDestination = sender.DownloadData?.FileDestination,
                            FileDirectory = sender.DownloadData?.FileDirectory,
                            FileName = sender.DownloadData?.FileName,

                            DownloadProgress = 0.0,
                            DownloadSize = 0.0,
                            LocalizedErrorMessage = string.Empty,

                            UpdateDownloadState = UpdateDownloadState.NotReachable
                        });
                        break;

                    case DownloadState.ChecksumError:
                        _logger.Error("Checksum of downloaded file is not correct. File: " + sender.DownloadData?.FileName);

                        downloadCallback.Invoke(new UpdateDownloadEventData
                        {
                            FileDestination = sender.DownloadData?.FileDestination,
                            FileDirectory = sender.DownloadData?.FileDirectory,
                            FileName = sender.DownloadData?.FileName,

                            DownloadProgress = 0.0,
                            DownloadSize = 0.0,
                            LocalizedErrorMessage = string.Empty,

                            UpdateDownloadState = UpdateDownloadState.ChecksumError
                        });
                        break;

                    case DownloadState.Started:
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            };

            // A single instance is reused and mutated for every progress report, so a receiver
            // that keeps it sees later values. It carries sizes and state but no file paths.
            var updateDownloadEventData = new UpdateDownloadEventData();

            downloadItem.DownloadAsync((sender, contentSize, downloadedBytes) =>
            {
                // Here DownloadSize and DownloadProgress hold the reported byte counts, unlike the
                // fixed 0 and 100 set on stop.
                updateDownloadEventData.DownloadSize = contentSize;
                updateDownloadEventData.DownloadProgress = downloadedBytes;
                updateDownloadEventData.UpdateDownloadState = UpdateDownloadState.Downloading;

                downloadCallback.Invoke(updateDownloadEventData);
            });
        }

        /// <summary>
        /// Looks up the download URL with the same request as the update check and accepts only
        /// http or https. It deletes any file already named like the URL's last segment. It then
        /// either resumes the item saved in that URL's state file or creates and saves a new one,
        /// and hands over to the overload above. Setup failures report a single Error event and
        /// return.
        /// </summary>
        public void DownloadUpdate(
            AppInformation appInformation,
            CultureInfo cultureInfo,
            bool debug,
            Action<UpdateDownloadEventData> downloadCallback)
        {
            appInformation.ThrowIfNull(nameof(appInformation));

            IDownloadItem downloadItem = null;

            var route = $"/products/{appInformation.AppId}/programversions/{FormattableString.Invariant($"{appInformation.Version}")}/updates";

            var parameters = new Dictionary<string, string>
            {
                {
                    "purpose",
                    TranslatePurpose(appInformation.Purpose)
                },
                {
                    "lang",
                    cultureInfo.Name.ToLowerInvariant()
                },
                {
                    "promo_tag",
                    appInformation.PromoTag
                }
            };

            if (debug)
                parameters.Add("debug", DateTime.Now.Ticks.ToString());

            var remoteEndpointRequest = new RemoteEndpointRequest(route, parameters);
            var remoteEndpointResponse = _remoteUpdateEndpoint.Request(remoteEndpointRequest);

            var downloadUri = ParseResponseForUpdateUri(appInformation.AppId, remoteEndpointResponse);
            // For a URL ending in /files/app.zip this is "app.zip", so the state file below is
            // "app.zip.state" in the download directory. With no URL both are null and the state
            // path becomes just ".state", which goes unused because the invalid-URL branch
            // returns.
            _downloadStateFileName = Path.GetFileName(downloadUri?.LocalPath);

            var downloadStateFile = Path.Combine(_downloadDirectory, _downloadStateFileName + ".state");
            var uriValid = downloadUri != null && (downloadUri.Scheme == Uri.UriSchemeHttp || downloadUri.Scheme == Uri.UriSchemeHttps);

            if (uriValid)
            {
                try
                {
                    _logger.Info("Preparing update. Version: " +
                                 FormattableString.Invariant($"{appInformation.Version: 0.00}") +
                                 ", Filename: " + _downloadStateFileName);

                    // A blank name, from a URL without a file segment, skips the deletion.
                    if (!string.IsNullOrWhiteSpace(_downloadStateFileName))
                    {
                        var file = Path.Combine(_downloadDirectory, _downloadStateFileName);
                        if (File.Exists(file))
                        {
                            _logger.Info(
                                "To be downloaded file \"" + _downloadStateFileName +
                                "\" already exists. Deleting file now");
                            File.Delete(file);
                        }
                    }
                }
                catch (Exception e)
                {
                    downloadUri = null;
                    _downloadStateFileName = null;
                    _logger.Error("Error while preparing download for automatic update.", e);

                    downloadCallback.Invoke(new UpdateDownloadEventData
                    {
                        UpdateDownloadState = UpdateDownloadState.Error
                    });
                    return;
                }
            }
            else
            {
                _logger.Error("Received invalid url. Aborting update...");
                downloadUri = null;

                downloadCallback.Invoke(new UpdateDownloadEventData
                {
                    UpdateDownloadState = UpdateDownloadState.Error
                });
                return;
            }

            // An existing state file means an earlier download of this URL has not reached
            // Finished, so its saved item is resumed. If the file cannot be read, a fresh item is
            // created but not saved.
            if (File.Exists(downloadStateFile))
            {
                try
                {
                    downloadItem = DownloadStateSerializer.Deserialize(downloadStateFile);
                }
                catch (Exception e)
                {
                    _logger.Error("Deserializing download state file failed. Creating new one.", e);
                    downloadItem = new DownloadItem(appInformation, new DownloadItemData(downloadUri,
                        _downloadDirectory, "setup" + Path.GetExtension(downloadUri.LocalPath), true));
                }
            }
            else
            {
                // The local file is named "setup" plus the URL's extension, so .../app.zip becomes
                // setup.zip. A failed save only means this download cannot be resumed later.
                downloadItem = new DownloadItem(appInformation, new DownloadItemData(downloadUri, _downloadDirectory,
                    "setup" + Path.GetExtension(downloadUri.LocalPath), true));
                try
                {
                    DownloadStateSerializer.Serialize(downloadItem, downloadStateFile);
                }
                catch (Exception e)
                {
                    _logger.Error("Failed to serialize downloadItem to file. Will continue anyways.", e);
                }
            }

            // Download the file ( and check if its already downloaded ;) )
            DownloadUpdate(downloadItem, downloadStateFile, debug, downloadCallback);
        }

        /// <summary>
        /// Returns the update URL for appId as an absolute Uri, or null. The first entry is
        /// preferred; if its product id differs, all entries are scanned and the last one whose
        /// product id matches wins. A blank or non-absolute URL also gives null.
        /// </summary>
        private Uri ParseResponseForUpdateUri(int appId, RemoteEndpointResponse remoteEndpointResponse)
        {
            var jsonDataObject = ParseDataToProductUpdates(remoteEndpointResponse);
            if (jsonDataObject == null)
                return null;
            if (jsonDataObject.Updates == null || jsonDataObject.Updates.Count == 0)
                return null;

            var productUpdate = jsonDataObject.Updates[0];
            if (productUpdate.Product == null)
                return null;

            if (productUpdate.Product.ProductId != appId)
            {
                for (var i = 0; i < jsonDataObject.Updates.Count; i++)
                {
                    if (jsonDataObject.Updates[i] != null)
                    {
                        if (jsonDataObject.Updates[i].Product != null)
                        {
                            if (jsonDataObject.Updates[i].Product.ProductId == appId)
                            {
                                productUpdate = jsonDataObject.Updates[i];
                            }
                        }
                    }
                }
            }

            if (productUpdate == null || productUpdate.Product.ProductId != appId)
                return null;
            if (string.IsNullOrWhiteSpace(productUpdate.Url))
                return null;

            if (!Uri.TryCreate(productUpdate.Url, UriKind.Absolute, out var uri))
                return null;

            return uri;
        }

        /// <summary>
        /// Deserializes Data into the typed update list; only JsonException is caught, which is
        /// logged and returns null.
        /// </summary>
        private RemoteDataObject ParseDataToProductUpdates(RemoteEndpointResponse remoteEndpointResponse)
        {
            RemoteDataObject data;
            try
            {
                data = JsonSerializer.Deserialize<RemoteDataObject>(remoteEndpointResponse.Data);
            }
            catch (JsonException e)
            {
                _logger.Error("Failed deserializing the update data.", e);
                return null;
            }
            return data;
        }
    }
}
