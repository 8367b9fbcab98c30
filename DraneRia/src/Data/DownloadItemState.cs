/*
 * Tracks a download's state, sizes, resumability, start time and last error, and sends each change
 * event through ViewHelper.ExecuteOnGuiThread. The data members are stored with the item, while
 * the last reported byte count and LastError are not.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Runtime.Serialization;
using AlbeLix.Helper;
using DraneRia.Core;

namespace DraneRia.Data {
	[DataContract]
	public class DownloadItemState : INotifyPropertyChanged {
		private long _lastReportedDownloadedBytes = 0;

		[DataMember]
		private long _downloadedBytes = 0;

		[DataMember]
		private DateTime? _firstStartTime;

		[DataMember]
		private DownloadState _state;

		[DataMember]
		private bool _resumable;

		[DataMember]
		private long _contentSize;

		/// <summary>
		/// Sets the fields directly, raising no events and leaving the last reported count that
		/// DownloadedBytes compares against unchanged.
		/// </summary>
		public void ChangeWithoutNotification( DownloadState state, long contentSize, long downloadedBytes ) {
			_state = state;
			_contentSize = contentSize;
			_downloadedBytes = downloadedBytes;
		}

		public double Percentage {
			get {
				// Zero of zero counts as complete; a size of 0 or -1 (unknown) gives 0, otherwise
				// e.g. 250 of 1000 bytes gives 25.
				if (ContentSize == 0 && DownloadedBytes == 0)
					return 100;
				return ContentSize == 0 || ContentSize == -1 ? 0 : Convert.ToDouble(DownloadedBytes) / Convert.ToDouble(ContentSize) * 100.0;
			}
		}

		public DownloadState State {
			get => _state;
			set {
				if (_state != value) {
					_state = value;
					FirePropertyChanged("State");
				}
			}
		}

		public WebExceptionStatus LastError { get; set; }

		public bool Resumable {
			get => _resumable;
			set {
				_resumable = value;
				FirePropertyChanged("Resumable");
			}
		}

		/// <summary>
		///     Size of File in Bytes
		/// </summary>
		public long ContentSize {
			get => _contentSize;
			set {
				if (_contentSize != value) {
					_contentSize = value;
					FirePropertyChanged("ContentSize");
					FirePropertyChanged("Percentage");
				}
			}
		}

		/// <summary>
		///     Number of downloaded Bytes
		/// </summary>
		public long DownloadedBytes {
			get => _downloadedBytes;
			set {
				if (_downloadedBytes != value) {
					//Only report every 0.1% change
					if ((ContentSize != 0 && (Math.Abs(((double) _lastReportedDownloadedBytes) / ContentSize - ((double) value) / ContentSize)) > 0.001) || value == ContentSize) {
						_lastReportedDownloadedBytes = value;
						_downloadedBytes = value;
						FirePropertyChanged("DownloadedBytes");
						FirePropertyChanged("Percentage");
					}
					else {
						_downloadedBytes = value;
					}
				}
			}
		}

		/// <summary>
		///     The time when the download first started Downloaded
		/// </summary>
		public DateTime? FirstStartTime {
			get => _firstStartTime;
			set {
				_firstStartTime = value;
				FirePropertyChanged("FirstStartTime");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public void FirePropertyChanged( string propertyName ) {
			ViewHelper.ExecuteOnGuiThread(() => { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)); });
		}
	}
}
