/*
 * Interface matching the HttpClient members for default headers, timeout, disposal, and
 * asynchronous GET and POST requests.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace MeldaVex.Implementation
{
    interface IHttpClient
    {
        HttpRequestHeaders DefaultRequestHeaders { get; }
        TimeSpan Timeout { get; set; }
        void Dispose();
        Task<HttpResponseMessage> GetAsync(Uri requestUri);
        Task<HttpResponseMessage> PostAsync(Uri requestUri, HttpContent content);
    }
}
