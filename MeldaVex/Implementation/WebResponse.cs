using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using MeldaVex.API;

namespace MeldaVex.Implementation
{
    /// <summary>
    /// A successful HTTP response. Its body is already buffered in memory, so it can be read
    /// after the client that fetched it is gone.
    /// </summary>
    class WebResponse : IWebResponse
    {
        private readonly HttpResponseMessage message;

        public WebResponse(HttpResponseMessage responseMessage)
        {
            message = responseMessage;
        }

        public long ContentLength
        {
            get { return message.Content.Headers.ContentLength ?? 0; }
        }

        public void Dispose()
        {
            message.Dispose();
        }

        /// <summary>
        /// Looks in the response headers, then in the content headers; several values come back
        /// joined by commas, and a missing header gives null.
        /// </summary>
        public string HeaderValue(string headerName)
        {
            if (message.Headers.TryGetValues(headerName, out var values) ||
                message.Content.Headers.TryGetValues(headerName, out values))
            {
                return string.Join(",", values.ToArray());
            }
            return null;
        }

        public Task<byte[]> ReadAsByteArrayAsync()
        {
            return message.Content.ReadAsByteArrayAsync();
        }

        public Task<Stream> ReadAsStreamAsync()
        {
            return message.Content.ReadAsStreamAsync();
        }

        public Task<string> ReadAsStringAsync()
        {
            return message.Content.ReadAsStringAsync();
        }
    }
}
