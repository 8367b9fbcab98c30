/*
 * Downloads one HTTP resource into a DownloadItemData's part file, resuming from the data on disk
 * when the server accepts byte ranges. Each attempt sends a HEAD request to learn resumability,
 * size and a possible file name, checks the existing file against the stored size, then opens a
 * GET, ranged when possible. DownloadFile copies the body through a DownloadFileWriter and has the
 * handler move the part file onto the final name. Download retries only while the state is Error
 * and MaxErrors isn't reached, raising the host's connection limit for each attempt.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Mime;
using System.Runtime.Serialization;
using System.Threading;
using AlbeLix.Helper;
using AlbeLix.Models;
using DraneRia.Core;
using DraneRia.Data;
using DraneRia.FileHandler;

namespace DraneRia.ProtocolHandler {
	[DataContract]
	public class HttpHandler {
		private readonly AppInformation _appInformation;
		[DataMember]
		private readonly HttpHandlerSettings _settings;
		private static readonly object _increaseConnectionLimitMonitor = new object();

		public HttpHandler() {
		}

		public HttpHandler( AppInformation appInformation ) {
			_appInformation = appInformation;
			_settings = new HttpHandlerSettings(_appInformation);
		}

		private static void AddToConnectionLimit( Uri uri, int numConnections ) {
			lock (_increaseConnectionLimitMonitor) {
				var servicePointForConnection = ServicePointManager.FindServicePoint(uri);
				var newConnectionLimit = servicePointForConnection.ConnectionLimit + numConnections;
				// Never set below 2, so lowering a host at 2 leaves it at 2.
				servicePointForConnection.ConnectionLimit = Math.Max(2, newConnectionLimit);
			}
		}

		private bool IsSameFile( DownloadItemState state, HttpWebResponse response ) {
			return state.ContentSize == response.ContentLength;
		}

		public void Download( DownloadItemData downloadData, DownloadItemState state, CancellationToken cancelToken, DownloadProgressDelegate downloadProgressDelegate ) {
			state.State = DownloadState.Connecting;

			HttpWebResponse response = null;
			var numOfErrors = 0;
			do {
				// Raised on every pass, since the finally block lowers it on every pass.
				AddToConnectionLimit(downloadData.DownloadLocation, 1);
				try {
					response = CreateResponseAndSyncStateAndDownloadFileHandler(downloadData, state);

					// The file turned out complete, and the response is null then.
					if (state.State == DownloadState.Finished) {
						break;
					}
					DownloadFile(response, state, downloadData.GetFileHandler(), cancelToken, downloadProgressDelegate);
					state.LastError = WebExceptionStatus.Success;
				}
				catch (WebException webEx) {
					// A failure caused by cancelling ends the loop as Stopped; otherwise the state
					// stays Error and the loop retries after the pause.
					state.State = cancelToken.IsCancellationRequested ? DownloadState.Stopped : DownloadState.Error;
					state.LastError = webEx.Status;
					numOfErrors++;
					Thread.Sleep(_settings.TimeoutBetweenErrors);
				}
				catch (FileNotFoundException) {
					// The state is already NotFound here, so the loop ends without a retry.
					state.LastError = WebExceptionStatus.UnknownError;
					break;
				}
				catch {
					state.LastError = WebExceptionStatus.UnknownError;
					state.State = DownloadState.Error;
					break;
				}
				finally {
					response?.Close();
					AddToConnectionLimit(downloadData.DownloadLocation, -1);
				}
			} while ((_settings.MaxErrors == -1 || numOfErrors < _settings.MaxErrors) && state.State == DownloadState.Error);
		}

		private static string GetFileNameFromHeader( WebResponse response ) {
			string fileName = null;
			try {
				var contentDisposition = response.Headers["Content-Disposition"];
				if (contentDisposition != null) {
					var contentDispositionHeader = new ContentDisposition(contentDisposition);
					fileName = contentDispositionHeader.FileName;
				}
			}
			catch (FormatException) {
			}

			// A malformed Content-Disposition is ignored; without a name from it the last part of
			// a Location header is tried, and the result may be null.
			if (!string.IsNullOrWhiteSpace(fileName))
				return fileName;


			try {
				fileName = Path.GetFileName(response.Headers["Location"]);
			}
			catch (ArgumentException) {
			}

			return fileName;
		}

		/// <summary>
		///     Creates the
		///     <see cref="HttpWebResponse" />
		///     and set downloadFileHandler in state.
		/// </summary>
		/// <returns>Response</returns>
		private HttpWebResponse CreateResponseAndSyncStateAndDownloadFileHandler( DownloadItemData downloadData, DownloadItemState state, bool isHtmlResponseValid = false ) {
			state.State = DownloadState.Connecting;

			var webRequest = _settings.CreateInfoWebRequest(downloadData.DownloadLocation);
			var response = (HttpWebResponse) webRequest.GetResponse();

			// Only an Accept-Ranges value of "bytes", in any letter case, counts as resumable.
			state.Resumable = String.Compare(response.Headers["Accept-Ranges"], "bytes", StringComparison.OrdinalIgnoreCase) == 0;
			if (downloadData.IsAutomaticFileName) {
				var fileNameFromHeader = GetFileNameFromHeader(response);
				if (!string.IsNullOrWhiteSpace(fileNameFromHeader)) {
					downloadData.UpdateFileName(fileNameFromHeader);
				}
			}
			var fileHandler = downloadData.GetFileHandler();

			// The byte count comes from the disk first; a started file that matches in size and is
			// finished ends the call as Finished with no response.
			state.DownloadedBytes = fileHandler.GetAlreadyDownloadedSize();
			if (fileHandler.IsAlreadyStarted()) {
				if (IsSameFile(state, response)) { //File already Exists
					if (fileHandler.IsFinished(state)) {
						state.State = DownloadState.Finished;
						state.DownloadedBytes = fileHandler.FileSize;
						return null;
					}
				}
				else { //File has been changed
					fileHandler.ResetFile();
					state.DownloadedBytes = fileHandler.GetAlreadyDownloadedSize();
				}
			}
			// Taken over only after the comparison with the stored size. ContentLength is -1 when
			// the server sends no length.
			state.ContentSize = response.ContentLength;

			// The HEAD exchange is closed before the GET, which uses the plain request settings.
			response.Close();
			webRequest.Abort();

			webRequest = _settings.CreateWebRequest(downloadData.DownloadLocation);
			if (state.Resumable) {
				// Requests from the first missing byte, e.g. 4096 bytes on disk asks for bytes
				// 4096 onward.
				webRequest.AddRange(state.DownloadedBytes);
				try {
					response = (HttpWebResponse) webRequest.GetResponse();
				}
				catch (WebException ex) {
					// HTTP RequestedRangeNotSatisfiable indicates that a we have requsted a range that does not exist
					if ((ex.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.RequestedRangeNotSatisfiable && state.DownloadedBytes > 0) {
						// A 416 with data on disk means the whole file is already there, so it is
						// finished instead of failing.
						FinishDownload(fileHandler, state);
						webRequest.Abort();
						ex.Response.Close();
						return null;
					}
					ex.Response?.Close();
					throw;
				}
			}
			else {
				// Without range support the transfer restarts at byte 0, with the longer
				// read/write timeout.
				downloadData.GetFileHandler().ResetFile();
				state.DownloadedBytes = 0;
				webRequest.ReadWriteTimeout = _settings.TimeoutOnNonResumable;
				response = (HttpWebResponse) webRequest.GetResponse();
			}

			// Read as (HTML while HTML isn't allowed) or 404; the thrown FileNotFoundException
			// makes Download stop without retrying.
			if (!isHtmlResponseValid && response.ContentType.Contains("text/html") || response.StatusCode == HttpStatusCode.NotFound) {
				state.State = DownloadState.NotFound;
				response.Close();
				webRequest.Abort();
				throw new FileNotFoundException();
			}
			return response;
		}

		private void FinishDownload( DownloadFileHandler downloadFileHandler, DownloadItemState state ) {
			state.State = DownloadState.Finishing;
			downloadFileHandler.FinishDownloadFile();
			state.State = DownloadState.Finished;
		}

		/// <summary>
		///     Creates a file and download the data of the response.
		/// </summary>
		private void DownloadFile( HttpWebResponse response, DownloadItemState state, DownloadFileHandler downloadFileHandler, CancellationToken cancelToken, DownloadProgressDelegate downloadProgressDelegate ) {
			using (var responseStream = response.GetResponseStream()) {
				var bytesReceived = -1;

				var downBuffer = new byte[_settings.BufferSize];

				// Disposal on every exit, the cancel return included, clears the handler's writer
				// so it can later finish, reset or move the file.
				using (DownloadFileWriter downloadFileWriter = downloadFileHandler.CreateFileWriter()) {
					state.State = DownloadState.Downloading;
					while ((bytesReceived = responseStream.Read(downBuffer, 0, downBuffer.Length)) > 0) {
						if (cancelToken.IsCancellationRequested) {
							state.State = DownloadState.Stopped;
							return;
						}

						downloadFileWriter.Write(downBuffer, bytesReceived);

						// Exceptions from the progress update or callback are swallowed so they
						// cannot stop the transfer.
						try {
							state.DownloadedBytes += bytesReceived;
							downloadProgressDelegate?.Invoke(null, state.ContentSize, state.DownloadedBytes);
						}
						catch (Exception) {
						}
					}
				}
				// Complete when the byte count reached ContentSize, or when the stream ended with
				// no positive size known; a short stream otherwise leaves Error for a retry, or
				// Stopped if cancelled.
				if (state.DownloadedBytes >= state.ContentSize || (bytesReceived == 0 && !(state.ContentSize > 0))) {
					FinishDownload(downloadFileHandler, state);
				}
				else {
					state.State = cancelToken.IsCancellationRequested ? DownloadState.Stopped : DownloadState.Error;
				}
			}
		}
	}
}
