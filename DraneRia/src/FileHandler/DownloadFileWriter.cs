using System;
using System.IO;
using DraneRia.Helper;

namespace DraneRia.FileHandler {
	/// <summary>
	/// Write-only stream on the part file. Dispose raises GotDisposed so the owner can drop its
	/// reference.
	/// </summary>
	public class DownloadFileWriter : IDisposable {
		public event EventHandler GotDisposed;

		private FileStream _fileStream = null;

		public DownloadFileWriter( string fileName ) {
			_fileStream = Win32Helper.Open(fileName);
			// Writes go after the data already in the part file, which a resumed download continues
			// from its length on.
			_fileStream.Seek(0, SeekOrigin.End);
		}

		public FileStream FileStream {
			get => _fileStream;
			set => _fileStream = value;
		}

		/// <summary>
		/// Writes only the first bytesReceived bytes of the buffer.
		/// </summary>
		public void Write( byte[] downBuffer, int bytesReceived ) {
			_fileStream.Write(downBuffer, 0, bytesReceived);
		}

		public void Dispose() {
			Close();
			GotDisposed?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// A second call does nothing because the stream field is cleared.
		/// </summary>
		private void Close() {
			if (_fileStream != null) {
				_fileStream.Close();
				_fileStream = null;
			}
		}
	}
}
