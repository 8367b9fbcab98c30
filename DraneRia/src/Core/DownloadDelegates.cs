using System;

namespace DraneRia.Core {
	/// <summary>
	/// Reports the size of the file and the bytes received so far.
	/// </summary>
	public delegate void DownloadProgressDelegate( object sender, long contentSize, long downloadedBytes );

	/// <summary>
	/// Raised when a download has ended, whatever its state.
	/// </summary>
	public delegate void DownloadStoppedDelegate( IDownloadItem sender, EventArgs args );
}
