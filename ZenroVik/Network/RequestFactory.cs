/*
 * Creates configured server requests and encoded bundle URIs. Each request receives the factory's
 * base URL and timeout. Requests that encode their parameters also share one ServerInfo, whose
 * server clock is used to encode URIs.
 */
using System;
using Stingray.Utils.API;
using ZenroVik.Network.Request;
using Stingray.Utils;

namespace ZenroVik.Network
{
	/// <summary>
	/// Request factory.
	/// </summary>
	public class RequestFactory
	{
		#region Constants

        /// <summary>
        /// The default timeout.
        /// </summary>
		internal const double DEFAULT_TIMEOUT_IN_SEC = 20.0;
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the base server URL.
		/// </summary>
		/// <value>The base server URL.</value>
		public string BaseServerUrl { get; set; }

		/// <summary>
		/// Gets or sets the sku.
		/// </summary>
		/// <value>The sku.</value>
		public string Sku { get; set; }

        /// <summary>
        /// Gets or sets the timeout.
        /// </summary>
        /// <value>The timeout.</value>
        public TimeSpan Timeout { get; set; }
        #endregion

		private readonly UrlEncoder urlEncoder = ObjectFactory.Create<UrlEncoder>();

        public RequestFactory()
        {
			this.Timeout = TimeSpan.FromSeconds(DEFAULT_TIMEOUT_IN_SEC);

            // ServerInfo gets a back reference so it can create its own time request through this
            // factory, with the same URL and timeout.
            this.ServerInfo = ObjectFactory.Create<ServerInfo>();
            this.ServerInfo.RequestFactory = this;
        }

		/// <summary>
		/// Create the specified request object.
		/// </summary>
		/// <returns>The create.</returns>
		/// <typeparam name="TRequest">The 1st type parameter.</typeparam>
		public virtual TRequest Create<TRequest>() where TRequest : RequestBase, new()
		{
			TRequest result = ObjectFactory.Create<TRequest>();

			// set instance properties for the request
			result.BaseServerUrl = this.BaseServerUrl;
			result.Timeout = Timeout;
            // Only requests that encode their URL parameters are given the shared ServerInfo here.
            if (result.EncodeRequestParam)
			{
				result.ServerInfo = this.ServerInfo;
			}

			return result;
        }

        /// <summary>
        /// Resolves to the bundle URI encoded against the current server time, and fails when the
        /// server time cannot be obtained.
        /// </summary>
        public Promise<Uri, StingrayVoid> MakeEncryptedBundleUri()
		{
			var returnPromise = new Promise<Uri, StingrayVoid> ();

			var serverInfoPromise = ServerInfo.GetServerTime();
			serverInfoPromise.OnThen += (DateTime time) => 
			{
				// The shared encoder is reconfigured right before each encoding, so BaseServerUrl
				// and Sku are read when the server time arrives, not when this method was called.
				this.urlEncoder.ServerUrl = this.BaseServerUrl;
				this.urlEncoder.RequestOptions = "/bundle/get.bundle/" + this.Sku + "?dataoptions=SONG_BG_16_10_JPG,SONG_ICON_PNG_771_483";
				returnPromise.Fulfill (this.urlEncoder.GetEncodedUri (time));
			};
			serverInfoPromise.OnOtherwise += (StingrayVoid @void) => 
			{
				returnPromise.Fail(null);
			};

			return returnPromise;
		}

		/// <summary>
		/// Gets or sets the server info.
		/// </summary>
		/// <value>The server info.</value>
		private ServerInfo ServerInfo { get; set; }
	}
}
