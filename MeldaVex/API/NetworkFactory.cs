using MeldaVex.Implementation;

namespace MeldaVex.API
{
    public static class NetworkFactory
    {
        /// <summary>
        /// A new client for each request, to be set up through its properties before GetResponse.
        /// </summary>
        public static IWebClient CreateWebClient()
        {
            return new WebClient();
        }
    }
}
