/*
 * Response view exposing content length, header lookup and the body as bytes, stream or string.
 */
using System.IO;
using System.Threading.Tasks;

namespace MeldaVex.API
{
    public interface IWebResponse
    {
        long ContentLength { get; }
        void Dispose();
        string HeaderValue(string headerName);
        Task<byte[]> ReadAsByteArrayAsync();
        Task<Stream> ReadAsStreamAsync();
        Task<string> ReadAsStringAsync();
    }
}
