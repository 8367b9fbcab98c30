using DraneRia.Data;

namespace DraneRia.Core {
	public interface IDownloadItem {
		event DownloadStoppedDelegate Stopped;

		DownloadItemData DownloadData { get; }

		DownloadItemState State { get; }

		/// <summary>
		/// Starts the download in the background and returns at once.
		/// </summary>
		void DownloadAsync( DownloadProgressDelegate downloadProgressDelegate );
	}
}
