/*
 * Checks SimplePackageManager against status files written into an AndroidDevice's file system.
 * The first test loads the shipped package status and the five categories, looks songs up by key
 * and by category, then switches every package to unlocked. The second test gives the manager a
 * truncated status file and checks that the failed load deletes it, so that the next load starts
 * empty and writes both files again.
 */
using System.Linq;
using Cyrodor.FileSystem;
using Cyrodor.FileSystem.Android.Implementation;
using Cyrodor.Threading.Core;
using Xunit;
using ZenroVik.Android.Implementations;
using ZenroVik.Deployment;

namespace ZenroVik.Tests
{
    public class PackageStoreTests
    {
        /// <summary>
        /// The five categories of the shipped songs, three each, in the category status format.
        /// </summary>
        private const string CATEGORIES =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?><Root><Items>" +
            "<Item key=\"15\" name=\"Nursery Rhymes\" weight=\"0\"><PackageKeys><PackageKey>763</PackageKey><PackageKey>769</PackageKey><PackageKey>5220</PackageKey></PackageKeys></Item>" +
            "<Item key=\"16\" name=\"Lullabies\" weight=\"10\"><PackageKeys><PackageKey>1584</PackageKey><PackageKey>1581</PackageKey><PackageKey>1583</PackageKey></PackageKeys></Item>" +
            "<Item key=\"17\" name=\"Rhymes\" weight=\"20\"><PackageKeys><PackageKey>767</PackageKey><PackageKey>765</PackageKey><PackageKey>759</PackageKey></PackageKeys></Item>" +
            "<Item key=\"18\" name=\"Counting\" weight=\"30\"><PackageKeys><PackageKey>1611</PackageKey><PackageKey>762</PackageKey><PackageKey>5219</PackageKey></PackageKeys></Item>" +
            "<Item key=\"19\" name=\"Games\" weight=\"40\"><PackageKeys><PackageKey>1450</PackageKey><PackageKey>758</PackageKey><PackageKey>1500</PackageKey></PackageKeys></Item>" +
            "</Items></Root>";

        [Fact]
        public void ShippedPackagesAreAnsweredByKeyAndByCategory()
        {
            using (var device = new AndroidDevice())
            {
                FileSystemAndroid fileSystem = device.FileSystem;
                FileInfo packageStatus = fileSystem.GetLocalFile("/", "PackageStatus.xml");
                FileInfo categoryStatus = fileSystem.GetLocalFile("/", "PackageCategoryStatus.xml");
                // Both status files are written before the manager is built, so Load reads them
                // instead of creating them.
                fileSystem.WriteFile(packageStatus, PackageStatusXmlString.PackageStatusXml);
                fileSystem.WriteFile(categoryStatus, CATEGORIES);
                var packageManager = new SimplePackageManager(fileSystem, packageStatus, categoryStatus, new StingrayThreads());

                // Load reports success, and the lookups below hold only after it.
                Assert.True(packageManager.Load());

                Package package = packageManager.PackageManager.GetPackageFromKey("5219");
                Assert.Equal("Five Little Monkeys", package.PackageTitle);
                Assert.Equal("Traditional", package.ArtistName);
                Assert.Equal("Bb", package.SongKey);
                Assert.Equal(52, package.DurationSeconds);
                Assert.Equal(PackageStatus.OK, package.Status);
                // The files are the apk's own, as FileSystem.xml lists them.
                Assert.Equal(FileInfoSource.Id, ((FileInfoAndroid)package.VoiceMix).Source);
                // The KML file name carries the package key, and the audio mix this package lacks
                // comes back as null rather than as a FileInfo.
                Assert.Equal("kml5219.xml", package.Kml.Name);
                Assert.Null(package.AudioMix);
                // An unknown key gives null instead of throwing.
                Assert.Null(packageManager.PackageManager.GetPackageFromKey("1"));

                var categories = packageManager.PackageCategoryManagerCollection.GetCategories();
                // The keys are sorted before comparing because the order GetCategories returns is
                // not what is checked; these keys sort the same as strings or as numbers.
                Assert.Equal(new[] { "15", "16", "17", "18", "19" }, categories.Select(category => category.Key).OrderBy(key => key));
                var songs = packageManager.PackageManager.GetPackagesFromCategory(categories.First(category => category.Key == "15"));
                // The songs come back in the reverse of the PackageKey order that CATEGORIES lists
                // for category 15, which is 763, 769, 5220.
                Assert.Equal(new[] { "5220", "769", "763" }, songs.Select(song => song.Key));
                // A null category gives an empty result, not an exception.
                Assert.Empty(packageManager.PackageManager.GetPackagesFromCategory(null));

                Assert.False(packageManager.IsAppUnlocked);
                // One call sets both the app-wide flag and the flag of every loaded package.
                packageManager.SetIsUnlockStateAllPackages(true);
                Assert.True(packageManager.IsAppUnlocked);
                Assert.All(packageManager.PackageManager, song => Assert.True(song.IsUnlocked));
            }
        }

        [Fact]
        public void UnreadableStatusFileFailsTheLoadAndIsDeleted()
        {
            using (var device = new AndroidDevice())
            {
                FileSystemAndroid fileSystem = device.FileSystem;
                FileInfo packageStatus = fileSystem.GetLocalFile("/", "PackageStatus.xml");
                FileInfo categoryStatus = fileSystem.GetLocalFile("/", "PackageCategoryStatus.xml");
                // The content is cut off in the middle of an attribute, so it cannot be parsed; no
                // category file is written in this test.
                fileSystem.WriteFile(packageStatus, "<Root><Items><Item key=");
                var packageManager = new SimplePackageManager(fileSystem, packageStatus, categoryStatus, new StingrayThreads());

                // The failed load both returns false and removes the file it could not read.
                Assert.False(packageManager.Load());
                Assert.False(packageStatus.Exists);

                // The next load starts empty and writes both files afresh.
                Assert.True(packageManager.Load());
                Assert.Empty(packageManager.PackageManager);
                // Both files exist again after the empty load, although the category file was
                // never written before it.
                Assert.True(packageStatus.Exists);
                Assert.True(categoryStatus.Exists);
            }
        }
    }
}
