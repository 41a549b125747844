/*
 * Sends a batch of song play records to the server and reports the outcome through a promise. The
 * records are encoded into a form-style body and posted through RequestBase. The XML reply then
 * decides whether the caller's promise is fulfilled or failed. Because EncodeRequestParam is true,
 * RequestFactory hands this request the shared ServerInfo.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Globalization;
using Stingray.Utils.API;
using MeldaVex.API;
using ZenroVik.Network.DataSources;
using Stingray.Logging.API;
using Stingray.Utils;

namespace ZenroVik.Network.Request
{
    /// <summary>
    /// Log play request.
    /// </summary>
    public class LogPlayRequest : RequestBase
    {
        #region Constants

		/// <summary>
		/// The LOG play URL.
		/// </summary>
		internal const string LOG_PLAY_URL = "/bundle/song.play.log/{0}/{1}/{2}";
			#endregion

		private string urlRequestParam;

        /// <summary>
        /// Sends the request.
        /// </summary>
        /// <param name="playItems">Play items.</param>
        /// <param name="sku">Sku.</param>
        /// <param name="deviceId">Device identifier.</param>
        /// <param name="platform">Platform.</param>
        public virtual Promise<StingrayVoid, StingrayVoid> SendRequest(IList<LogPlayItemDs> playItems, string sku, string deviceId, string platform)
		{
			Promise<StingrayVoid /*no action*/, StingrayVoid/* api failed, log play will be sent again later*/> resultPromise = 
				new Promise<StingrayVoid, StingrayVoid> ();

			// Assigned before SendWebRequest is called, since the UrlRequestParam override returns
			// this field; sku, device id and platform are inserted in invariant culture.
			this.urlRequestParam = String.Format(CultureInfo.InvariantCulture, LOG_PLAY_URL, sku, deviceId, platform);
			var promise = this.SendWebRequest(Encoding.UTF8.GetBytes(MakeRequestPostString(playItems)));
			promise.OnThen += async (IWebResponse response) =>
			{
				Stream responseStream = null;
				bool success = false;
				try
				{
					responseStream = await response.ReadAsStreamAsync();
					var baseResponse = (BaseResponseDs)new 
						System.Xml.Serialization.XmlSerializer (typeof(BaseResponseDs)).
						Deserialize (new System.IO.StreamReader(responseStream));
					// A reply that carries an error is a failure even when its code is empty; the
					// code is only logged when present.
					if (baseResponse.Error != null)
					{
						string errorMessage = baseResponse.Error.Code;
						if (!String.IsNullOrEmpty (errorMessage))
							Logs.Error("LogPlayRequest request failed with Error:" + errorMessage, "Request");
					}
					else if (!String.IsNullOrEmpty (baseResponse.ReturnValue)
					         && baseResponse.ReturnValue.Contains ("OK"))
					{
						// Success needs both no error and a ReturnValue containing "OK"; any other
						// reply, including an empty ReturnValue, fails the promise.
						success = true;
					}
				}
				catch (InvalidOperationException)
				{
					// The serializer reports malformed XML as InvalidOperationException and read
					// problems surface as IOException; both count as failure.
					success = false;
				}
				catch (IOException)
				{
					success = false;
				}
				finally
				{
					responseStream?.Dispose();
				}

				if (success)
					resultPromise.Fulfill (null);
				else 
					resultPromise.Fail (null);
			};
			promise.OnOtherwise += (StingrayVoid objects) =>
			{
				// A failure of the web request itself also fails the caller's promise.
				Logs.Error("LogPlayRequest request failed", "Request");
				resultPromise.Fail (null);
			};
			return resultPromise;
        }

        internal override bool EncodeRequestParam
        {
            get { return true; }
        }

        internal override string UrlRequestParam { get { return this.urlRequestParam; } }

        /// <summary>
        /// Produces "loginfo=" followed by one semicolon-terminated entry per item, so an empty
        /// list yields just "loginfo=".
        /// </summary>
        internal static string MakeRequestPostString(IList<LogPlayItemDs> playItems)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("loginfo=");
            foreach (LogPlayItemDs playItem in playItems)
            {
                builder.Append(MakeRequestStringForPlayItem(playItem));
            }

            return builder.ToString();
        }

        internal static string MakeRequestStringForPlayItem(LogPlayItemDs item)
        {
            // Any mix type other than A is reported as "C".
            string mixType = item.MixType == MixType.A ? "A" : "C";

            // Example: SongId 42, 180 seconds played and mix A give
            // "sid=42,dp=180,mt=A,dt=...,apptype=...;". The date uses the invariant
            // yyyy-MM-ddTHH:mm:ss pattern and the app type name is lowercased.
            return String.Format(CultureInfo.InvariantCulture, "sid={0},dp={1},mt={2},dt={3},apptype={4};",
                item.SongId, item.DurationPlayedInSec, mixType, item.DatePlayed.ToString
                (SelrotecConstants.DATETIME_TO_STRING_ISO_FORMATTER, CultureInfo.InvariantCulture),
                item.AppType.ToString().ToLowerInvariant());
        }
    }
}
