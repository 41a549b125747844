/*
 * Tests the IWebClient from NetworkFactory against TestServer. A POST reads back the echo, content
 * length and headers, and a synchronous GET's promise is already settled when GetResponse returns.
 * An error status, a timeout and an unreachable port must each fail. Settle turns the Promise into
 * a task that yields the response, or null on failure, so each test can await either outcome with
 * a ten-second limit.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using MeldaVex.API;
using Stingray.Utils.API;
using Xunit;

namespace MeldaVex.Tests
{
    public class WebClientTests : IDisposable
    {
        private readonly TestServer server = new TestServer();

        public void Dispose()
        {
            server.Dispose();
        }

        [Fact]
        public async Task PostsDataAndReadsTheAnswer()
        {
            IWebClient client = NetworkFactory.CreateWebClient();
            client.Method = WebClientMethod.Post;
            client.ContentType = "application/x-www-form-urlencoded";
            client.DataToSend = Encoding.UTF8.GetBytes("a=1");
            client.Uri = server.Url("/echo");
            client.Timeout = 5000;

            IWebResponse response = await Settle(client.GetResponse());

            // /echo answers with the method, content type and body joined by spaces.
            Assert.Equal("POST application/x-www-form-urlencoded a=1", await response.ReadAsStringAsync());
            Assert.Equal(42, response.ContentLength);
            Assert.Equal("echo", response.HeaderValue("X-Test"));
            // A header the server did not send reads as null rather than throwing.
            Assert.Null(response.HeaderValue("X-None"));
            response.Dispose();
        }

        [Fact]
        public async Task SynchronousRequestIsSettledOnReturn()
        {
            IWebClient client = NetworkFactory.CreateWebClient();
            client.Method = WebClientMethod.Get;
            client.Uri = server.Url("/data/abc");
            client.Synchronous = true;

            Promise<IWebResponse, StingrayVoid> promise = client.GetResponse();
            IWebResponse response = null;
            // The handler is attached only after GetResponse returns. Because Synchronous is set,
            // the promise is already fulfilled, and a late OnThen runs at once, so response is set
            // before the assertion.
            promise.OnThen += r => response = r;

            Assert.NotNull(response);
            Assert.Equal("abc", Encoding.UTF8.GetString(await response.ReadAsByteArrayAsync()));
        }

        [Fact]
        public async Task FailsOnErrorStatusTimeoutAndUnreachableServer()
        {
            // The error status settles through OnOtherwise, yet the request still reached the
            // server exactly once.
            Assert.Null(await Settle(Get(server.Url("/missing"), 5000)));
            Assert.Equal(1, server.Hits["/missing"]);

            // The server holds /slow until it is disposed, so only the timeout settles this.
            Assert.Null(await Settle(Get(server.Url("/slow"), 200)));

            Assert.Null(await Settle(Get(new Uri("http://127.0.0.1:" + TestServer.FreePort() + "/"), 5000)));
        }

        /// <summary>
        /// Method is left unset, so the client uses whatever it starts with.
        /// </summary>
        private static Promise<IWebResponse, StingrayVoid> Get(Uri uri, long timeout)
        {
            IWebClient client = NetworkFactory.CreateWebClient();
            client.Uri = uri;
            client.Timeout = timeout;
            return client.GetResponse();
        }

        /// <summary>
        /// The response, or null when the promise failed.
        /// </summary>
        private static Task<IWebResponse> Settle(Promise<IWebResponse, StingrayVoid> promise)
        {
            var settled = new TaskCompletionSource<IWebResponse>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Whichever outcome comes first sets the task, and TrySetResult ignores the other.
            // Every failure maps to null, so callers cannot tell an error status, a timeout and an
            // unreachable server apart.
            promise.OnThen += response => settled.TrySetResult(response);
            promise.OnOtherwise += _ => settled.TrySetResult(null);
            // WaitAsync throws a TimeoutException after ten seconds, failing the test instead of
            // letting it hang.
            return settled.Task.WaitAsync(TimeSpan.FromSeconds(10));
        }
    }
}
