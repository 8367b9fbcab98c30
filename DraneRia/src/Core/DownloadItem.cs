/*
 * One file download run on a thread-pool task. DownloadAsync hands DownloadData and the State
 * object to HttpHandler.Download. The item is data-contract serializable, including its handler,
 * so DownloadStateSerializer can store it and load it again.
 */
using System;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using AlbeLix.Models;
using DraneRia.Data;
using DraneRia.ProtocolHandler;

namespace DraneRia.Core {
	/// <summary>
	/// One file to download: what and where (DownloadData), how far it got (State), and the handler that transfers it.
	/// </summary>
	[DataContract]
	public class DownloadItem : IDownloadItem {
		[DataMember]
		private readonly HttpHandler _httpHandler;

		public event DownloadStoppedDelegate Stopped;

		[DataMember]
		public DownloadItemData DownloadData { get; private set; }

		[DataMember]
		public DownloadItemState State { get; private set; }

		public DownloadItem( AppInformation appInformation, DownloadItemData downloadData ) {
			_httpHandler = new HttpHandler(appInformation);
			DownloadData = downloadData;
			State = new DownloadItemState();
		}

		public void DownloadAsync( DownloadProgressDelegate downloadProgressDelegate ) {
			Task.Run(() => {
				try {
					// Any exception becomes DownloadState.Error instead of escaping the task. The
					// download cannot be cancelled, because CancellationToken.None is passed.
					_httpHandler.Download(DownloadData, State, CancellationToken.None, downloadProgressDelegate);
				}
				catch (Exception) {
					State.State = DownloadState.Error;
				}

				// Stopped is raised on the background thread after success and failure alike.
				// Handlers must read State to learn the outcome and must move to the UI thread
				// themselves.
				Stopped?.Invoke(this, EventArgs.Empty);
			});
		}
	}
}
