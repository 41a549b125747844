/*
 * Exercises the Android image file cache and the maintenance message request against a local
 * TestServer that counts hits per path. The cache test runs three caches over one folder in order.
 * The first downloads the image and saves its index, and the second reads both back without
 * another download. The third loses the image file and downloads it again. Request and Ask turn
 * callback and promise results into blocking waits capped at 5 seconds, so a missing answer fails
 * an assertion instead of hanging.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Graphics;
using Cyrodor.UI.Android.API.Caches;
using Cyrodor.UI.Android.API.Factory;
using MeldaVex.API;
using MeldaVex.API.Cache;
using Stingray.Utils.API;
using Xunit;

namespace Cyrodor.UI.Android.Tests
{
    public class NetworkTests
    {
        [Fact]
        public void ImageFileCache_ServesADownloadedImageFromDiskAfterARestart()
        {
            // Registers the Android implementations in ObjectFactory, which the CreateAbstract
            // calls below rely on.
            FactorySetup.Setup(Application.Context, Host.Threads);
            using (var server = new TestServer())
            {
                server.Set("a.png", TestServer.Png(40, 20));
                // A fresh folder name for each run keeps files from earlier runs out of the hit
                // counts.
                var name = "covers-" + Guid.NewGuid().ToString("N");
                var folder = System.IO.Path.Combine(Application.Context.CacheDir.AbsolutePath, name);
                var first = new SavingImageFileCache();
                first.Initialize(name, 10, Host.Threads);
                Assert.Equal(40, ((Bitmap)Request(first, server.Uri("a.png"))).Width);
                // The image file is written asynchronously, so the test polls for it before saving
                // the index.
                Host.WaitUntil(() => File.Exists(System.IO.Path.Combine(folder, "CacheFile1")));
                first.Save();
                // Written stays false until the closing tag appears, so a half-written listing is
                // not taken as saved.
                Host.WaitUntil(() => Written(System.IO.Path.Combine(folder, "listing")));

                // The registered cache of a new run reads the index and the image from disk.
                var second = ObjectFactory.CreateAbstract<CyrodorFileSystemCache>();
                Assert.IsType<StingrayAndroidImageFileCache>(second);
                second.Initialize(name, 10, Host.Threads);
                Assert.Equal(20, ((Bitmap)Request(second, server.Uri("a.png"))).Height);
                // Still one hit, because the second cache served the image from disk.
                Assert.Equal(1, server.Hits("a.png"));

                // An indexed image whose file is gone is downloaded again.
                var third = ObjectFactory.CreateAbstract<CyrodorFileSystemCache>();
                third.Initialize(name, 10, Host.Threads);
                // The file is deleted after Initialize but before the request, so the index still
                // lists it.
                File.Delete(System.IO.Path.Combine(folder, "CacheFile1"));
                Assert.NotNull(Request(third, server.Uri("a.png")));
                Assert.Equal(2, server.Hits("a.png"));

                // Bytes that are no image are neither kept nor written.
                server.Set("b.png", Encoding.ASCII.GetBytes("not an image"));
                Assert.Null(Request(third, server.Uri("b.png")));
                Assert.Null(Request(third, server.Uri("b.png")));
                // Two hits for two requests: bytes that are not an image are fetched again each
                // time because nothing was cached.
                Assert.Equal(2, server.Hits("b.png"));

                third.ResetFileSystem();
                // The reset removes every file in the folder, the index included.
                Assert.Empty(Directory.GetFiles(folder));
            }
        }

        [Fact]
        public void MaintenanceMessageRequest_ChoosesTheMessageForTheLanguage()
        {
            using (var server = new TestServer())
            {
                server.Set("fr-default", Encoding.UTF8.GetBytes("{\"fr\": \"En maintenance\", \"default\": \"Under maintenance\"}"));
                server.Set("fr-only", Encoding.UTF8.GetBytes("{\"fr\": \"En maintenance\"}"));
                server.Set("blank", Encoding.UTF8.GetBytes("{\"en\": \"  \"}"));
                server.Set("empty", new byte[0]);
                server.Set("broken", Encoding.UTF8.GetBytes("<maintenance/>"));

                Assert.Equal("En maintenance", Ask(server.Uri("fr-default"), "fr"));
                Assert.Equal("Under maintenance", Ask(server.Uri("fr-default"), "en"));
                // With neither the requested language nor a default, the request fails with
                // NoDefault.
                Assert.Equal(MaintenaceStatus.NoDefault, Ask(server.Uri("fr-only"), "en"));
                // A message made only of whitespace counts as empty.
                Assert.Equal(MaintenaceStatus.EmptyMessage, Ask(server.Uri("blank"), "en"));
                // An empty body and a path the server never set both mean there is no maintenance.
                Assert.Equal(MaintenaceStatus.NoMaintenace, Ask(server.Uri("empty"), "en"));
                Assert.Equal(MaintenaceStatus.NoMaintenace, Ask(server.Uri("none"), "en"));
                // A body that is not JSON is a read failure.
                Assert.Equal(MaintenaceStatus.ReadFailure, Ask(server.Uri("broken"), "en"));
            }
        }

        /// <summary>
        /// The message, or the status the request failed with.
        /// </summary>
        private static object Ask(Uri uri, string language)
        {
            // Set up on every call so that this test also works when it runs before the cache
            // test.
            FactorySetup.Setup(Application.Context, Host.Threads);
            var request = ObjectFactory.CreateAbstract<IMaintenanceMessageRequest>();
            request.Uri = uri;
            request.LanguageCode = language;
            var answer = new TaskCompletionSource<object>();
            var promise = request.DoRequest();
            // Both outcomes fill one task, so the caller gets either the message string or a
            // status value; TrySetResult ignores a second answer.
            promise.OnThen += message => answer.TrySetResult(message);
            promise.OnOtherwise += status => answer.TrySetResult(status);
            Assert.True(answer.Task.Wait(5000));
            return answer.Task.Result;
        }

        /// <summary>
        /// True once the index file is complete; false while it is missing or being written.
        /// </summary>
        private static bool Written(string listing)
        {
            try
            {
                // The closing tag of the serialized list appears only at the end of the file.
                return File.ReadAllText(listing).Contains("</ArrayOfFileCacheItem>");
            }
            catch (IOException)
            {
                return false;
            }
        }

        private static object Request(ICyrodorCache cache, Uri uri)
        {
            var answer = new TaskCompletionSource<object>();
            // The callback may run on another thread; the task carries the data back to the
            // waiting test.
            cache.RequestItem(uri, 0, data => answer.TrySetResult(data));
            Assert.True(answer.Task.Wait(5000));
            return answer.Task.Result;
        }

        /// <summary>
        /// Saves its index at once instead of 30 s after the last change.
        /// </summary>
        private class SavingImageFileCache : StingrayAndroidImageFileCache
        {
            public SavingImageFileCache() : base(Application.Context)
            {
            }

            public void Save()
            {
                SaveFileSystemToFile();
            }
        }
    }
}
