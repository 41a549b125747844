using System.Net.Http;

namespace MeldaVex.Implementation
{
    /// <summary>
    /// The plain HttpClient, seen through IHttpClient; its public members already match.
    /// </summary>
    class HttpClientAdapter : HttpClient, IHttpClient
    {
    }
}
