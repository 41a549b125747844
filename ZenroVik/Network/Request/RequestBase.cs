/*
 * Base for server requests that POST a body and return a promise of the web response. Subclasses
 * supply the URL suffix and say whether it must be encoded. With encoding on, the server time is
 * fetched first through ServerInfo and given with the suffix to UrlEncoder, which builds the final
 * URI. Otherwise the suffix is appended to BaseServerUrl directly.
 */
using System;
using Cyrodor.FileSystem;
using Cyrodor.UI.Core;
using Cyrodor.UI.Core.Component;
using Stingray.Utils.API;
using MeldaVex.API;
using System.IO;
using System.Xml.Serialization;
using ZenroVik.Unlock;
using ZenroVik.Network.DataSources;

namespace ZenroVik.Network.Request
{
	public abstract class RequestBase
	{
		
		public string BaseServerUrl { get; set; }

		public ServerInfo ServerInfo { get; set; }

		public TimeSpan Timeout { get; set; }

		internal abstract bool EncodeRequestParam { get; }

		internal abstract string UrlRequestParam { get; }

		/// <summary>
		/// In the encoded path, the promise is returned at once and settled later: it is fulfilled
		/// or failed by the web request, or failed with null when the server time cannot be
		/// obtained.
		/// </summary>
		protected Promise<IWebResponse, StingrayVoid> SendWebRequest(byte[] data)
		{	
			if (EncodeRequestParam) {
				Promise<IWebResponse, StingrayVoid> requestPromise = new Promise<IWebResponse, StingrayVoid>();
				var encoder = ObjectFactory.Create<UrlEncoder>();
				// UrlRequestParam is read here, before the time arrives, so later changes to a
				// subclass's path do not affect this request.
				encoder.RequestOptions = UrlRequestParam;
				encoder.ServerUrl = BaseServerUrl;

				var datePromise = ServerInfo.GetServerTime();

				datePromise.OnThen += (DateTime time) => {
					var actualPromise = MakeWebClientRequest(data, encoder.GetEncodedUri(time));
					actualPromise.OnThen += requestPromise.Fulfill;
					actualPromise.OnOtherwise += requestPromise.Fail;
				};
				datePromise.OnOtherwise += (_) => requestPromise.Fail(null);
				return requestPromise;
			}

			// Plain string concatenation, so no slash is added or removed between the base URL and
			// the suffix.
			return MakeWebClientRequest(data, new Uri(BaseServerUrl + UrlRequestParam));
		}

		private Promise<IWebResponse, StingrayVoid> MakeWebClientRequest(byte[] data, Uri uri)
		{
			var webClient = NetworkFactory.CreateWebClient();

			// Converted to whole milliseconds by truncation; for example, 1.5 ms becomes 1.
			webClient.Timeout = (long)(Timeout.TotalMilliseconds);
			webClient.Method = WebClientMethod.Post;
			webClient.DataToSend = data;
			webClient.ContentType = "application/x-www-form-urlencoded";
			webClient.Uri = uri;
			webClient.Synchronous = false;

			return webClient.GetResponse();
		}
	}
}
