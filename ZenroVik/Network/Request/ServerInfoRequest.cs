/*
 * Fetches the server's current time. It posts an empty body to the server info path without URL
 * encoding, reads the whole reply as UTF-8 text, parses it as ServerInfoDs, and converts the
 * millisecond count to a DateTime. The returned promise is fulfilled with that date. It fails with
 * null on any parse or conversion error, and with the transport's value when the request itself
 * fails. Each outcome is logged.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using ZenroVik.Network.DataSources;
using MeldaVex.API;
using Stingray.Utils.API;
using Stingray.Logging.API;

namespace ZenroVik.Network.Request
{
	public class ServerInfoRequest : RequestBase
	{
		internal const string SERVER_INFO_URL = "/bundle/server.info/";

		public virtual Promise<DateTime, StingrayVoid> SendRequest() {
			Promise<DateTime, StingrayVoid> resultPromise = new Promise<DateTime, StingrayVoid> ();
            // An empty array, so the POST carries no body.
            Promise<IWebResponse, StingrayVoid> requestPromise = SendWebRequest (new byte[0]);

			requestPromise.OnThen += (async (IWebResponse response) => {
                // The reply is copied in 1024-byte chunks into memory, so it is parsed only after
                // it has been read to the end.
                using (var outputStream = new MemoryStream ()) {
                    using (var input = await response.ReadAsStreamAsync ()) {
                        byte[] buffer = new byte[1024];
                        int lengthRead;
                        while ((lengthRead = input.Read (buffer, 0, buffer.Length)) > 0) {
                            outputStream.Write (buffer, 0, lengthRead);
                        }
                    }

                    var content = Encoding.UTF8.GetString (outputStream.ToArray (), 0, Convert.ToInt32 (outputStream.Length));
                    DateTime resultDate;
                    // Covers parsing, a missing serverInfos element and the date conversion; any
                    // exception there fails the promise with null, and the success log line is
                    // skipped.
                    try {
						ServerInfoDs resultValue = ParseResult (content);
                        // For example, a datems value of 86400000 gives one day after the Unix
                        // epoch.
                        resultDate = DateTimeUtils.GetDateTimeFromUnixEpochTimeSpan (TimeSpan.FromMilliseconds (resultValue.ServerInfos.DateInMillis));
						Logs.Info("Server Info received, date time : " + resultDate, "ServerInfo");
						
                    } catch(Exception) {
                        resultPromise.Fail (null);
                        return;
                    }

					
                    resultPromise.Fulfill (resultDate);
                }
            });

			requestPromise.OnOtherwise += ((StingrayVoid objects) => {
				Logs.Error("Server info request failed, unable to get the server time.", "ServerInfo");
                resultPromise.Fail (objects);
                return;
            });

			return resultPromise;
		}


		internal override bool EncodeRequestParam
		{
			get 
			{
				return false;
			}
		}

		internal override string UrlRequestParam 
		{
			get 
			{
				return SERVER_INFO_URL;
			}
		}

		/// <summary>
		/// Builds a new serializer on each call; malformed XML throws here and is caught by the
		/// caller.
		/// </summary>
		private static ServerInfoDs ParseResult(string result)
		{			
			var serializer = new XmlSerializer(typeof(ServerInfoDs));
            ServerInfoDs serverInfoResult;
			using (var stream = new StringReader(result))
			{
				serverInfoResult = (ServerInfoDs)serializer.Deserialize(stream);
			}


			return serverInfoResult;
		}
	}
}
