/*
 * Runs a whole package update against a local SongsService with the Nursery catalogue. The device
 * starts with package 765, whose KML is old, and package 999, which the server does not list. The
 * updater first checks for updates, then updates, and reports each step through events that
 * release ManualResetEventSlim waits. The test then checks that 999 is removed, 1581 is added with
 * all its files, and 765's KML is replaced and given the server's time. A fresh
 * SimplePackageManager that reads the status files must see the same result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cyrodor.FileSystem;
using Cyrodor.FileSystem.Android.Implementation;
using Cyrodor.Threading.Core;
using Xunit;
using ZenroVik.Deployment;
using ZenroVik.Network;

namespace ZenroVik.Tests
{
    public class PackageUpdaterTests
    {
        /// <summary>
        /// On the device: 765 with a KML from 2020, and 999, which the server no longer lists.
        /// </summary>
        private const string LOCAL_PACKAGES =
            "<Root><Items>" +
            "<Item weight=\"10\" status=\"OK\" artistName=\"Traditional\" isUnlocked=\"true\" key=\"765\" title=\"Twinkle, Twinkle Little Star\" year=\"0\" songKey=\"D\" durationSeconds=\"88\">" +
            "<kml path=\"songs/765\" name=\"track.kml\" /></Item>" +
            "<Item weight=\"20\" status=\"OK\" artistName=\"Traditional\" isUnlocked=\"true\" key=\"999\" title=\"Dropped\" year=\"0\" songKey=\"C\" durationSeconds=\"30\">" +
            "<kml path=\"songs/999\" name=\"track.kml\" /></Item>" +
            "</Items></Root>";

        /// <summary>
        /// The time the refreshed KML must carry. It has to match what the Nursery service reports
        /// for 765's file, not the time of the download.
        /// </summary>
        private static readonly DateTime ServerDate = new DateTime(2024, 3, 1, 9, 0, 0);

        [Fact]
        public void UpdateDownloadsTheNewSongRefreshesTheChangedOneAndRemovesTheDroppedOne()
        {
            using (var service = new SongsService(Catalogues.Nursery))
            using (var device = new AndroidDevice())
            {
                FileSystemAndroid fileSystem = device.FileSystem;
                FileInfo packageStatus = fileSystem.GetLocalFile("/", "PackageStatus.xml");
                FileInfo categoryStatus = fileSystem.GetLocalFile("/", "PackageCategoryStatus.xml");
                fileSystem.WriteFile(packageStatus, LOCAL_PACKAGES);
                FileInfo oldKml = fileSystem.GetLocalFile("/songs/765", "track.kml");
                // The stale content and timestamp make this KML differ from the server's copy, so
                // 765 counts as changed; afterwards its content is expected to start with an XML
                // declaration instead of "old".
                fileSystem.WriteFile(oldKml, "old");
                oldKml.SetLastModified(new DateTime(2020, 1, 1));

                var factory = new RequestFactory { BaseServerUrl = service.BaseUrl, Sku = "kidsKaraoke" };
                // All six file kinds are enabled, so the added song must end up with every one of
                // its files on disk.
                var updaterParams = new PackageUpdaterParams
                {
                    UpdateAudioMix = true, UpdateVoiceMix = true, UpdateKml = true,
                    UpdateLyrics = true, UpdateSongBg = true, UpdateSongIcon = true
                };
                // MakeEncryptedBundleUri is passed as a delegate rather than as a finished URI, so
                // the updater can have it make the signed bundle URI.
                var updater = new PackageUpdater(fileSystem, new WebRequestAsync(), updaterParams,
                    factory.MakeEncryptedBundleUri, packageStatus, categoryStatus, new StingrayThreads());
                var checkDone = new ManualResetEventSlim();
                var updateDone = new ManualResetEventSlim();
                CheckForUpdateEventArgs check = null;
                var removed = new List<string>();
                var completed = new List<string>();
                updater.CheckForUpdateCompleted += (sender, args) => { check = args; checkDone.Set(); };
                // An initialization error also releases the wait, so a failed check ends the wait
                // at once and then fails on the null check, instead of timing out after 20
                // seconds.
                updater.UpdateInitializationError += (sender, args) => checkDone.Set();
                updater.PackageUpdateRemoved += (sender, args) => removed.Add(args.Id);
                updater.PackageUpdateCompleted += (sender, args) => completed.Add(args.Id);
                updater.UpdateCompleted += (sender, args) => updateDone.Set();
                // Load reads the seeded status files before the check compares them with the
                // server.
                Assert.True(updater.Load());

                updater.CheckForUpdate();
                Assert.True(checkDone.Wait(TimeSpan.FromSeconds(20)));
                Assert.NotNull(check);
                Assert.True(check.UpdateNeeded);
                // Started only after the check has reported that an update is needed;
                // UpdateCompleted then releases the second wait.
                updater.StartUpdatingPackages();
                Assert.True(updateDone.Wait(TimeSpan.FromSeconds(20)));

                Assert.Equal(new[] { "999" }, removed);
                // Sorted because the two packages may complete in either order; 999 appears only
                // among the removed packages, never among the completed ones.
                Assert.Equal(new[] { "1581", "765" }, completed.OrderBy(id => id));
                Assert.Null(updater.PackageManager.GetPackageFromKey("999"));
                Package changed = updater.PackageManager.GetPackageFromKey("765");
                Assert.StartsWith("<?xml", fileSystem.ReadFileAsString(changed.Kml));
                // The KML's last-modified time is set to the server's time instead of being left
                // at the time of the download.
                Assert.Equal(ServerDate, changed.Kml.LastModified);
                Package added = updater.PackageManager.GetPackageFromKey("1581");
                Assert.Equal("Traditional feat. The Choir", added.ArtistName);
                Assert.Equal(1998, added.Year);
                Assert.Equal(PackageStatus.OK, added.Status);
                // With every update flag set, all six files of the new song are present.
                Assert.True(new[] { added.AudioMix, added.VoiceMix, added.Kml, added.Lyrics, added.Background, added.Icon }.All(file => file.Exists));

                // The status files now hold what the update left.
                var reloaded = new SimplePackageManager(fileSystem, packageStatus, categoryStatus, new StingrayThreads());
                Assert.True(reloaded.Load());
                Assert.Equal(new[] { "1581", "765" }, reloaded.PackageManager.Select(package => package.Key).OrderBy(key => key));
                // The song listed in two categories is downloaded once and shown in both.
                var categories = reloaded.PackageCategoryManagerCollection.GetCategories().ToList();
                // The reloaded data has two categories, and the assertions below rely on the order
                // in which GetCategories returns them.
                Assert.Equal(2, categories.Count);
                Assert.Equal(new[] { "1581", "765" }, reloaded.PackageManager.GetPackagesFromCategory(categories[0]).Select(package => package.Key));
                Assert.Equal(new[] { "1581" }, reloaded.PackageManager.GetPackagesFromCategory(categories[1]).Select(package => package.Key));
            }
        }
    }
}
