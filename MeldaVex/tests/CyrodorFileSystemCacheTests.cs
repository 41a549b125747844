/*
 * Tests CyrodorFileSystemCache through TestFileCache, a subclass that keeps each item as a text
 * file and the index under LISTING_NAME, all in a fresh temporary directory. The test downloads an
 * item with a memory size of zero, so every later answer has to come from the file hooks. It then
 * runs the delayed index save through TestThreads.RunDelayed and waits for SavingStream to signal
 * that the index is on disk. Finally it checks that a new cache over the same directory answers
 * without another server hit. Dispose deletes the directory and everything in it.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MeldaVex.API.Cache;
using Xunit;

namespace MeldaVex.Tests
{
    public class CyrodorFileSystemCacheTests : IDisposable
    {
        /// <summary>
        /// A new GUID per test class instance gives each test its own directory, so tests never see
        /// each other's files.
        /// </summary>
        private readonly string directory = Path.Combine(Path.GetTempPath(), "meldavex-" + Guid.NewGuid().ToString("N"));
        private readonly TestServer server = new TestServer();
        private readonly TestThreads threads = new TestThreads();

        public void Dispose()
        {
            server.Dispose();
            Directory.Delete(directory, true);
        }

        [Fact]
        public async Task KeepsADownloadOnDiskAcrossRestarts()
        {
            Uri url = server.Url("/data/song");

            // A memory cache of size 0 keeps nothing, so every later request is a disk hit that
            // the memory cache cannot answer.
            // A second request made while the first one downloads waits for it, and one file is
            // written.
            var cache = NewCache();
            Task<object> first = CyrodorCacheTests.Request(cache, url, 1);
            Task<object> second = CyrodorCacheTests.Request(cache, url, 1);
            Assert.Equal("song", ((CyrodorCacheTests.Item)await first).Text);
            Assert.Same(await first, await second);
            Assert.Single(Directory.GetFiles(directory, "CacheFile*"));
            Assert.Equal("song", ((CyrodorCacheTests.Item)await CyrodorCacheTests.Request(cache, url, 1)).Text);
            Assert.Equal(1, server.Hits["/data/song"]);

            // The index is saved once the debounce delay is over, and read back by a new cache.
            threads.RunDelayed();
            // Saved is set by SavingStream when it is disposed. Wait returns false after five
            // seconds if the index was never written, which fails the test.
            Assert.True(cache.Saved.Wait(TimeSpan.FromSeconds(5)));

            var restarted = NewCache();
            // The restarted cache finds the index through CreateReadStream and loads the item
            // through CacheDataFromFile, so the server still counts one hit.
            Assert.Equal("song", ((CyrodorCacheTests.Item)await CyrodorCacheTests.Request(restarted, url, 1)).Text);
            Assert.Equal(1, server.Hits["/data/song"]);
        }

        private TestFileCache NewCache()
        {
            var cache = new TestFileCache(directory) { DataConverter = bytes => new CyrodorCacheTests.Item(Encoding.UTF8.GetString(bytes)) };
            cache.Initialize(0, threads);
            return cache;
        }

        /// <summary>
        /// Keeps each item as a text file in a directory.
        /// </summary>
        private sealed class TestFileCache : CyrodorFileSystemCache
        {
            private readonly string directory;

            public TestFileCache(string directory)
            {
                this.directory = directory;
            }

            /// <summary>
            /// Saved is shared by every SavingStream this cache creates. Once it is set, later
            /// streams write nothing, so only the first index write reaches disk.
            /// </summary>
            public ManualResetEventSlim Saved { get; } = new ManualResetEventSlim();

            protected override IDisposable CacheDataFromFile(int fileIndex)
            {
                // Reads the whole file back as the item's text, and throws if the file is missing.
                return new CyrodorCacheTests.Item(File.ReadAllText(FilePath(fileIndex)));
            }

            /// <summary>
            /// Writes the Item's text and always reports success, overwriting any file with the
            /// same index. Data that is not an Item throws on the cast.
            /// </summary>
            protected override bool CacheDataToFile(object data, int fileIndex)
            {
                File.WriteAllText(FilePath(fileIndex), ((CyrodorCacheTests.Item)data).Text);
                return true;
            }

            /// <summary>
            /// Deletes every file in the directory, the index included, but keeps the directory
            /// itself.
            /// </summary>
            protected override void CleanDirectory()
            {
                foreach (string file in Directory.GetFiles(directory))
                {
                    File.Delete(file);
                }
            }

            protected override Stream CreateReadStream()
            {
                string listing = Path.Combine(directory, LISTING_NAME);
                // Null means there is no index yet, as on the first run in a fresh directory.
                return File.Exists(listing) ? File.OpenRead(listing) : null;
            }

            protected override Stream CreateWriteStream()
            {
                // The index is written to memory and reaches disk only when this stream is
                // disposed.
                return new SavingStream(Path.Combine(directory, LISTING_NAME), Saved);
            }

            protected override bool DataExist(int fileIndex)
            {
                return File.Exists(FilePath(fileIndex));
            }

            protected override void DeleteCacheFile(int fileIndex)
            {
                File.Delete(FilePath(fileIndex));
            }

            protected override void InitializeCachePath()
            {
                Directory.CreateDirectory(directory);
            }

            private string FilePath(int fileIndex)
            {
                // The file name is CACHE_FILE_NAME followed by the index; the test counts files by
                // the CacheFile prefix.
                return Path.Combine(directory, CACHE_FILE_NAME + fileIndex);
            }
        }

        /// <summary>
        /// Writes the index file whole when closed, then signals.
        /// </summary>
        private sealed class SavingStream : MemoryStream
        {
            private readonly string path;
            private readonly ManualResetEventSlim saved;

            public SavingStream(string path, ManualResetEventSlim saved)
            {
                this.path = path;
                this.saved = saved;
            }

            protected override void Dispose(bool disposing)
            {
                // Only a disposing call writes, and only while Saved is clear. A second Dispose,
                // or a later stream, leaves the saved index alone, and a finalizer call writes
                // nothing.
                if (disposing && !saved.IsSet)
                {
                    // ToArray copies every written byte whatever the stream's position, so the
                    // file gets the whole index.
                    File.WriteAllBytes(path, ToArray());
                    saved.Set();
                }
                base.Dispose(disposing);
            }
        }
    }
}
