using System;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using DraneRia.Data;

namespace DraneRia.FileHandler {
	/// <summary>
	/// Owns the final path and its ".part" companion. Data goes to the part file, which is moved to
	/// the final path on completion, and only the two paths are serialized.
	/// </summary>
	[DataContract]
	public class DownloadFileHandler : IDisposable {
		/// <summary>
		/// Static, so a single lock covers path selection, creation and deletion for every
		/// download.
		/// </summary>
		private static readonly object _createFileHandler = new object();
		[DataMember]
		private string _destinationPath;
		[DataMember]
		private string _whileDownloadingDestinationPath;

		private DownloadFileWriter _fileWriter;

		/// <summary>
		/// Static, so a handler made by deserialization, which runs no field initializer, has it too.
		/// </summary>
		private static readonly string _whileDownloadingExtension = ".part";

		public string DestinationPath {
			get => _destinationPath;
		}

		/// <summary>
		///     Size of File in Bytes
		/// </summary>
		public long FileSize {
			// When both files exist the part file's length wins, since the final file is an empty
			// placeholder until the download finishes, and the result is 0 when neither exists.
			get {
				long s = 0;
				if (File.Exists(_destinationPath))
					s = new FileInfo(_destinationPath).Length;
				if (File.Exists(_whileDownloadingDestinationPath))
					s = new FileInfo(_whileDownloadingDestinationPath).Length;
				return s;
			}
		}

		public DownloadFileHandler( string fileDirectory, string fileName, bool newFile ) {
			var destinationPath = PathCombineAndCorrect(fileDirectory, fileName);
			CreateFileAndChangeAttributes(destinationPath, newFile);
		}

		/// <summary>
		/// Strips invalid characters instead of rejecting them, e.g. "a?b.zip" becomes "ab.zip".
		/// </summary>
		private static string PathCombineAndCorrect( string fileDirectory, string fileName ) {
			foreach (var invalidPathChar in Path.GetInvalidPathChars()) {
				fileDirectory = fileDirectory.Replace(invalidPathChar.ToString(), string.Empty);
			}
			foreach (var invalidFileNameChar in Path.GetInvalidFileNameChars()) {
				fileName = fileName.Replace(invalidFileNameChar.ToString(), string.Empty);
			}
			return Path.Combine(fileDirectory, fileName);
		}

		/// <summary>
		/// With newFile, a taken name gets a counter: "file.zip" becomes "file(1).zip", then
		/// "file(2).zip", until neither the name nor its ".part" exists. Without newFile, both
		/// existing files are deleted.
		/// </summary>
		private void CreateFileAndChangeAttributes( string destinationPath, bool newFile ) {
			_destinationPath = destinationPath;
			_whileDownloadingDestinationPath = _destinationPath + _whileDownloadingExtension;
			lock (_createFileHandler) {
				if (File.Exists(_destinationPath) || File.Exists(_whileDownloadingDestinationPath)) {
					if (newFile) {
						var numb = 0;
						do {
							numb++;
							_destinationPath = Path.GetDirectoryName(destinationPath) + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(destinationPath) + "(" + numb + ")" + Path.GetExtension(destinationPath);
							_whileDownloadingDestinationPath = _destinationPath + _whileDownloadingExtension;
						} while (File.Exists(_destinationPath) || File.Exists(_whileDownloadingDestinationPath));
					}
					else {
						if (File.Exists(_destinationPath))
							File.Delete(_destinationPath);
						if (File.Exists(_whileDownloadingDestinationPath))
							File.Delete(_whileDownloadingDestinationPath);
					}
				}

				// Both files are created empty, so later handlers see the name as taken.
				Directory.CreateDirectory(Path.GetDirectoryName(_whileDownloadingDestinationPath));
				using (var writer = File.CreateText(_whileDownloadingDestinationPath)) {
					writer.Write(string.Empty);
				}
				using (var writer = File.CreateText(_destinationPath)) {
					writer.Write(string.Empty);
				}

				WaitForFile(_whileDownloadingDestinationPath);
				WaitForFile(_destinationPath);
			}
		}

		/// <summary>
		///     Returns the downloaded size of the file in Bytes
		/// </summary>
		/// <returns></returns>
		public long GetAlreadyDownloadedSize() {
			// The part file takes priority over the final file, an empty placeholder until the
			// download finishes.
			string pathToRead = null;
			if (File.Exists(_whileDownloadingDestinationPath))
				pathToRead = _whileDownloadingDestinationPath;
			else if (File.Exists(_destinationPath))
				pathToRead = _destinationPath;
			if (pathToRead == null)
				return 0;

			return new FileInfo(pathToRead).Length;
		}

		public bool IsFinished( DownloadItemState state ) {
			// Finishing moves the part file onto the final file, so only then is the part file gone.
			if (File.Exists(_destinationPath) && !File.Exists(_whileDownloadingDestinationPath))
				return true;
			if (state.ContentSize == state.DownloadedBytes) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// Throws if a writer is open, and leaves both files present and empty.
		/// </summary>
		public void ResetFile() {
			ThrowExceptionIfFileWriterOpen();
			lock (_createFileHandler) {
				if (File.Exists(_destinationPath))
					File.Delete(_destinationPath);
				if (File.Exists(_whileDownloadingDestinationPath))
					File.Delete(_whileDownloadingDestinationPath);

				using (var writer = File.CreateText(_destinationPath)) {
					writer.Write(string.Empty);
				}
				using (var writer = File.CreateText(_whileDownloadingDestinationPath)) {
					writer.Write(string.Empty);
				}
			}
		}

		/// <summary>
		/// Reuses the open writer. GotDisposed clears the field so that the reset, finish and move
		/// checks pass afterwards.
		/// </summary>
		public DownloadFileWriter CreateFileWriter() {
			if (_fileWriter == null)
				_fileWriter = new DownloadFileWriter(_whileDownloadingDestinationPath);

			_fileWriter.GotDisposed += ( s, e ) => { _fileWriter = null; };

			return _fileWriter;
		}

		/// <summary>
		/// Guards the operations that delete or move files a writer may hold open.
		/// </summary>
		private void ThrowExceptionIfFileWriterOpen() {
			if (_fileWriter != null)
				throw new InvalidOperationException("File is still open");
		}

		/// <summary>
		/// File.Move fails if the destination exists, so the empty placeholder final file is
		/// deleted first.
		/// </summary>
		public void FinishDownloadFile() {
			ThrowExceptionIfFileWriterOpen();

			lock (_createFileHandler) {
				if (new FileInfo(_destinationPath).Length == 0) {
					File.Delete(_destinationPath);
				}
				else {
					File.Delete(_destinationPath);
				}
				File.Move(_whileDownloadingDestinationPath, _destinationPath);
				WaitForFile(_destinationPath);
			}
		}

		/// <summary>
		/// Polls at most 4 times, 500 ms apart (about 2 s), and returns silently if the file never
		/// appears.
		/// </summary>
		private void WaitForFile( string filePath ) {
			for (var i = 0; i < 4; i++) {
				if (File.Exists(filePath))
					break;
				Thread.Sleep(500);
			}
		}

		public void DeleteDownloadFile() {
			ThrowExceptionIfFileWriterOpen();

			if (File.Exists(_whileDownloadingDestinationPath))
				File.Delete(_whileDownloadingDestinationPath);
			if (File.Exists(_destinationPath))
				File.Delete(_destinationPath);
		}

		/// <summary>
		/// Does nothing when the path is unchanged. Otherwise it creates empty files at the new
		/// path and moves existing data over them.
		/// </summary>
		public void MoveDownloadFile( string newDestination ) {
			if (newDestination == _destinationPath)
				return;
			ThrowExceptionIfFileWriterOpen();

			var oldPartPath = _whileDownloadingDestinationPath;
			var oldFilePath = _destinationPath;
			CreateFileAndChangeAttributes(newDestination, false);
			if (File.Exists(oldPartPath)) {
				File.Delete(_whileDownloadingDestinationPath);
				File.Move(oldPartPath, _whileDownloadingDestinationPath);
			}
			if (File.Exists(oldFilePath)) {
				File.Delete(_destinationPath);
				File.Move(oldFilePath, _destinationPath);
			}
		}

		/// <summary>
		/// An empty file counts as not started, so the empty placeholders made at creation don't
		/// count. The part file is checked first, since the final file stays an empty placeholder
		/// while the data goes to the part file.
		/// </summary>
		public bool IsAlreadyStarted() {
			var pathToCheck = string.Empty;
			if (File.Exists(_whileDownloadingDestinationPath))
				pathToCheck = _whileDownloadingDestinationPath;
			else if (File.Exists(_destinationPath))
				pathToCheck = _destinationPath;

			if (pathToCheck == string.Empty)
				return false;

			var fileInfo = new FileInfo(pathToCheck);
			return fileInfo.Length != 0;
		}

		public void Dispose() {
			_fileWriter?.Dispose();
		}
	}
}
