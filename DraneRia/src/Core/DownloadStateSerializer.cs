using System.IO;
using System.Runtime.Serialization;

namespace DraneRia.Core {
	/// <summary>
	/// Keeps a download's data and state in a file, so that it can be taken up again.
	/// </summary>
	public static class DownloadStateSerializer {
		private static readonly DataContractSerializer _serializer = new DataContractSerializer(typeof(DownloadItem));

		public static void Serialize( IDownloadItem downloadItem, string path ) {
			using (var stream = File.Create(path)) {
				_serializer.WriteObject(stream, downloadItem);
			}
		}

		public static IDownloadItem Deserialize( string path ) {
			using (var stream = File.OpenRead(path)) {
				return (IDownloadItem)_serializer.ReadObject(stream);
			}
		}
	}
}
