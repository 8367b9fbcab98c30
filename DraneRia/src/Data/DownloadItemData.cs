/*
 * Holds one download's source URL, target folder and file name, and owns the DownloadFileHandler
 * that creates, renames and deletes its files on disk. The main constructor picks a name, either
 * the given one or one taken from the URL, then lets the handler settle the final path and reads
 * the directory and name back from it. UpdateFileName repeats that for a new name, and ID becomes
 * the full destination path.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using DraneRia.FileHandler;

namespace DraneRia.Data {
	[DataContract]
	public class DownloadItemData : INotifyPropertyChanged {
		[DataMember]
		private string _id = string.Empty;

		[DataMember]
		private string _fileDirectory = string.Empty;

		[DataMember]
		private string _fileName = string.Empty;

		[DataMember]
		private DownloadFileHandler _fileHandler = null;

		private readonly bool _newFile;

		public readonly bool IsAutomaticFileName;

		public DownloadItemData() {
			// Only this constructor gives a random ID; the other constructors replace it with the
			// destination path.
			ID = Guid.NewGuid().ToString();
		}

		public DownloadItemData( Uri downloadLocation, string fileDirectory, bool newFile = true ) : this(downloadLocation, fileDirectory, null, newFile) {
		}

		public DownloadItemData( Uri downloadLocation, string fileDirectory, string fileName, bool newFile = true ) {
			DownloadLocation = downloadLocation;
			FirePropertyChanged("DownloadLocation");
			this._newFile = newFile;
			// With no name given, the last URL segment is used, or the host when the path has no
			// name, and the download may replace it with one from the response headers.
			if (fileName == null) {
				fileName = downloadLocation.Segments[downloadLocation.Segments.Length - 1].Trim('/');
				if (fileName == string.Empty)
					fileName = downloadLocation.Host;
				IsAutomaticFileName = true;
			}

			_fileHandler = new DownloadFileHandler(fileDirectory, fileName, this._newFile);
			// Read back from the handler, which may change the path, e.g. "file.zip" becoming
			// "file(1).zip" when that name is taken and newFile is true.
			FileDirectory = Path.GetDirectoryName(_fileHandler.DestinationPath);
			FileName = Path.GetFileName(_fileHandler.DestinationPath);
			ID = FileDestination;
		}

		public void UpdateFileName( string fileName ) {
			// Deleting throws InvalidOperationException while a writer is open, so this must not
			// run mid-transfer; the old files go before the new name is claimed in the same
			// directory.
			_fileHandler.DeleteDownloadFile();
			_fileHandler.Dispose();
			_fileHandler = new DownloadFileHandler(FileDirectory, fileName, _newFile);
			FileDirectory = Path.GetDirectoryName(_fileHandler.DestinationPath);
			FileName = Path.GetFileName(_fileHandler.DestinationPath);
			ID = FileDestination;
		}

		public string ID {
			get => _id;
			private set {
				_id = value;
				FirePropertyChanged("ID");
			}
		}

		public string FileDestination {
			get => Path.Combine(FileDirectory, FileName);
		}

		/// <summary>
		///     Without Last DirectorySeparatorChar
		/// </summary>
		public string FileDirectory {
			get => _fileDirectory;
			set {
				_fileDirectory = value;
				// FileDestination is announced only once both parts are non-empty.
				if (_fileDirectory != string.Empty && _fileName != string.Empty) {
					FirePropertyChanged("FileDestination");
				}
				FirePropertyChanged("FileDirectory");
			}
		}

		[DataMember]
		public Uri DownloadLocation { get; set; }

		public string FileName {
			get => _fileName;
			set {
				_fileName = value;
				if (_fileDirectory != string.Empty && _fileName != string.Empty) {
					FirePropertyChanged("FileDestination");
				}
				FirePropertyChanged("FileName");
			}
		}

		public DownloadFileHandler GetFileHandler() {
			return _fileHandler;
		}

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		public void FirePropertyChanged( string propertyName ) {
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion
	}
}
