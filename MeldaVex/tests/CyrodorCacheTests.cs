/*
 * Tests the in-memory CyrodorCache against a local TestServer. Concurrent requests for one address
 * share one download, and later requests are served from memory. When the cache is full, the least
 * recently used item is dropped. A cached item of a lower version than asked for is fetched again,
 * and failed downloads answer null. Request turns the cache's callback into a task, NewCache
 * builds a cache that turns downloaded bytes into an Item with one download at a time, and
 * TestThreads runs posted work at once.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using MeldaVex.API.Cache;
using Xunit;

namespace MeldaVex.Tests
{
    public class CyrodorCacheTests : IDisposable
    {
        private readonly TestServer server = new TestServer();
        private readonly TestThreads threads = new TestThreads();

        public void Dispose()
        {
            server.Dispose();
        }

        [Fact]
        public async Task DownloadsAnItemOnceThenServesItFromMemory()
        {
            CyrodorCache cache = NewCache(2);
            Uri url = server.Url("/data/one");

            // Both requests are made before either download finishes, so a server hit count of 1
            // shows that the second request joined the first.
            Task<object> first = Request(cache, url, 1);
            Task<object> second = Request(cache, url, 1);

            Assert.Equal("one", ((Item)await first).Text);
            Assert.Same(await first, await second);
            Assert.Equal(1, server.Hits["/data/one"]);

            object fromMemory = null;
            // This is not awaited: the assertion right after expects the callback to have run
            // before RequestItem returned, because the item is already in memory.
            cache.RequestItem(url, 1, data => fromMemory = data);
            Assert.Same(await first, fromMemory);
            Assert.Equal(1, server.Hits["/data/one"]);
        }

        [Fact]
        public async Task DropsTheLeastRecentlyUsedItemAndRefetchesNewerVersions()
        {
            CyrodorCache cache = NewCache(2);

            await Request(cache, server.Url("/data/a"), 1);
            await Request(cache, server.Url("/data/b"), 1);
            // Asking for a again makes it the most recent, so with a size of 2, adding c evicts b
            // rather than a.
            await Request(cache, server.Url("/data/a"), 1);
            await Request(cache, server.Url("/data/c"), 1);
            Assert.Equal(1, server.Hits["/data/a"]);

            // b was the least recently used, so c took its place.
            await Request(cache, server.Url("/data/b"), 1);
            Assert.Equal(2, server.Hits["/data/b"]);

            // An item of a lower version than asked for does not count.
            await Request(cache, server.Url("/data/b"), 0);
            // Version 0 was answered from memory and left the hits at 2. Version 2 is above the
            // cached item's version, so it is downloaded again and the hits reach 3.
            await Request(cache, server.Url("/data/b"), 2);
            Assert.Equal(3, server.Hits["/data/b"]);
        }

        [Fact]
        public async Task FailsCleanlyOnABadAddress()
        {
            CyrodorCache cache = NewCache(2);

            // A failure is not cached: the second request to /missing reaches the server again.
            Assert.Null(await Request(cache, server.Url("/missing"), 1));
            Assert.Null(await Request(cache, server.Url("/missing"), 1));
            Assert.Equal(2, server.Hits["/missing"]);

            // Uses a port taken from FreePort; the test expects this request to fail and answer
            // null, just as the error status does.
            Assert.Null(await Request(cache, new Uri("http://127.0.0.1:" + TestServer.FreePort() + "/data/x"), 1));

            // A failed download leaves room for the next one.
            Assert.Equal("ok", ((Item)await Request(cache, server.Url("/data/ok"), 1)).Text);
        }

        private CyrodorCache NewCache(int maxCachedSize)
        {
            // DataConverter decodes the raw bytes as UTF-8 text into an Item, and MaxNbDownload
            // allows one download at a time.
            var cache = new CyrodorCache { DataConverter = bytes => new Item(Encoding.UTF8.GetString(bytes)), MaxNbDownload = 1 };
            cache.Initialize(maxCachedSize, threads);
            return cache;
        }

        internal static Task<object> Request(ICyrodorCache cache, Uri url, int version)
        {
            // RunContinuationsAsynchronously keeps the awaiting test code from running inside the
            // cache's callback. WaitAsync fails the test after ten seconds instead of letting it
            // hang if the callback never comes.
            var answered = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            // TrySetResult ignores any second callback for the same request.
            cache.RequestItem(url, version, data => answered.TrySetResult(data));
            return answered.Task.WaitAsync(TimeSpan.FromSeconds(10));
        }

        internal sealed class Item : IDisposable
        {
            public Item(string text)
            {
                Text = text;
            }

            public string Text { get; }

            public void Dispose()
            {
            }
        }
    }
}
