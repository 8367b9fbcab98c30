namespace DraneRia.Core {
	/// <summary>
	/// Where a download stands; HttpHandler ends a good download in Finished.
	/// </summary>
	public enum DownloadState {
		Started,
		Connecting,
		Downloading,
		Finishing,
		Finished,
		Stopped,
		Error,
		NotFound,
		NetworkError,
		ChecksumError
	}
}
