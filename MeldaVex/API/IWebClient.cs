using Stingray.Utils.API;
using System;

namespace MeldaVex.API
{
    public enum WebClientMethod
    {
        Get,
        Post
    }

    public interface IWebClient
    {
        string ContentType { get; set; }
        byte[] DataToSend { get; set; }
        WebClientMethod Method { get; set; }
        /// <summary>
        /// Chooses between synchronous and asynchronous sending of the request.
        /// </summary>
        bool Synchronous { get; set; }
        /// <summary>
        /// Request time limit; the unit is fixed by the implementation.
        /// </summary>
        long Timeout { get; set; }
        Uri Uri { get; set; }

        /// <summary>
        /// The response promise uses StingrayVoid, so its second type carries no value.
        /// </summary>
        Promise<IWebResponse, StingrayVoid> GetResponse();
    }
}
