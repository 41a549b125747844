using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using MeldaVex.API;
using Stingray.Logging.API;
using Stingray.Utils.API;

namespace MeldaVex.Implementation
{
    /// <summary>
    /// Sends each request over a new HttpClient. The promise is fulfilled with the response when
    /// the server answers with a success status, and failed on any other status, a timeout or a
    /// network error.
    /// </summary>
    class WebClient : IWebClient
    {
        public string ContentType { get; set; }
        public byte[] DataToSend { get; set; }
        public WebClientMethod Method { get; set; }
        public bool Synchronous { get; set; }
        /// <summary>
        /// In milliseconds; 0 or less keeps the HttpClient default of 100 seconds.
        /// </summary>
        public long Timeout { get; set; }
        public Uri Uri { get; set; }

        /// <summary>
        /// Synchronous requests return the promise already settled; asynchronous ones return at
        /// once and settle it from a pool thread.
        /// </summary>
        public Promise<IWebResponse, StingrayVoid> GetResponse()
        {
            Promise<IWebResponse, StingrayVoid> promise = new Promise<IWebResponse, StingrayVoid>();
            Task request = SendAsync(promise);

            if (Synchronous)
            {
                request.Wait();
            }
            return promise;
        }

        private async Task SendAsync(Promise<IWebResponse, StingrayVoid> promise)
        {
            HttpResponseMessage message = null;

            IHttpClient httpClient = new HttpClientAdapter();
            try
            {
                if (Timeout > 0)
                {
                    httpClient.Timeout = TimeSpan.FromMilliseconds(Timeout);
                }

                if (Method == WebClientMethod.Post)
                {
                    ByteArrayContent content = new ByteArrayContent(DataToSend ?? new byte[0]);
                    if (ContentType != null)
                    {
                        content.Headers.ContentType = MediaTypeHeaderValue.Parse(ContentType);
                    }
                    message = await httpClient.PostAsync(Uri, content).ConfigureAwait(false);
                }
                else
                {
                    message = await httpClient.GetAsync(Uri).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                Logs.Error("Request to " + Uri + " failed: " + e.Message, Constants.LOGGING_CHANNEL);
            }
            finally
            {
                // The body is buffered by now, so the response outlives its client.
                httpClient.Dispose();
            }

            if (message != null && message.IsSuccessStatusCode)
            {
                promise.Fulfill(new WebResponse(message));
            }
            else
            {
                if (message != null)
                {
                    Logs.Error("Request to " + Uri + " answered " + (int)message.StatusCode, Constants.LOGGING_CHANNEL);
                    message.Dispose();
                }
                promise.Fail(null);
            }
        }
    }
}
