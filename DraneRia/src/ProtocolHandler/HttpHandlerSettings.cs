/*
 * Holds the request options for HttpHandler and builds HttpWebRequest objects from them; the main
 * constructor fills in defaults, while the parameterless one leaves every value zero or null.
 */
using System.Net;
using System.Runtime.Serialization;
using AlbeLix.Helper;
using AlbeLix.Models;

namespace DraneRia.ProtocolHandler {
	[DataContract]
	public class HttpHandlerSettings {
		private readonly AppInformation _appInformation;

		public HttpHandlerSettings() {
		}

		public HttpHandlerSettings( AppInformation appInformation ) {
			_appInformation = appInformation;
			// Timeouts are in milliseconds, TimeoutBetweenErrors feeding Thread.Sleep, and
			// BufferSize is the read buffer in bytes; so a failed attempt waits 2 s, a download
			// gives up after 3 errors, and -1 for MaxErrors means no limit.
			MaxErrors = 3;
			BufferSize = 1024000;
			Timeout = 10000;
			TimeoutOnNonResumable = 30000;
			AllowAutoRedirect = true;
			MaximumAutomaticRedirections = 5;
			AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
			KeepAlive = true;
			CookieContainer = new CookieContainer();
			Proxy = null;
			TimeoutBetweenErrors = 2000;
		}

		[DataMember]
		public int MaxErrors { get; set; }

		[DataMember]
		public int BufferSize { get; private set; }

		[DataMember]
		public int Timeout { get; private set; }

		[DataMember]
		public int TimeoutOnNonResumable { get; private set; }

		[DataMember]
		public bool AllowAutoRedirect { get; private set; }

		[DataMember]
		public int MaximumAutomaticRedirections { get; private set; }

		[DataMember]
		public DecompressionMethods AutomaticDecompression { get; private set; }

		[DataMember]
		public bool KeepAlive { get; private set; }

		[DataMember]
		public CookieContainer CookieContainer { get; private set; }

		[DataMember]
		public IWebProxy Proxy { get; private set; }

		[DataMember]
		public int TimeoutBetweenErrors { get; internal set; }

		public HttpWebRequest CreateWebRequest( System.Uri webUrl ) {
			var webRequest = (HttpWebRequest) WebRequest.Create(webUrl);
			webRequest.ReadWriteTimeout = Timeout;
			webRequest.Timeout = Timeout;
			webRequest.AllowAutoRedirect = AllowAutoRedirect;
			webRequest.MaximumAutomaticRedirections = MaximumAutomaticRedirections;
			webRequest.AutomaticDecompression = AutomaticDecompression;
			webRequest.CookieContainer = CookieContainer;
			// _appInformation is not a data member, so an instance restored from stored data sends
			// no such header.
			if (_appInformation != null) {
				webRequest.Headers.Add("x-abs-useragent", UserAgentHelper.CreateUserAgentHeaderValue(_appInformation));
			}
			// The service point is shared by requests to the same host, so this idle time applies
			// to them too.
			webRequest.ServicePoint.MaxIdleTime = Timeout;
			webRequest.KeepAlive = KeepAlive;
			webRequest.Proxy = Proxy;

			return webRequest;
		}

		public HttpWebRequest CreateInfoWebRequest( System.Uri webUrl ) {
			var webRequest = CreateWebRequest(webUrl);
			// HEAD returns headers only, which are used to probe size, range support and name
			// before the real GET.
			webRequest.Method = "HEAD";
			return webRequest;
		}
	}
}
