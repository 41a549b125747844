/*
 * Checks that the Android file system keeps an index, FileSystem.xml, in the app's files folder
 * and stores each file there under a flattened name. It also checks that a fresh instance rebuilds
 * the same tree when it loads. Each test writes or changes files through one instance from
 * LoadFileSystem and then loads another to see what was saved. The constructor and Dispose give
 * every test its own temporary data folder, and the static Context.DataDirectory points at that
 * folder while the test runs.
 */
using System;
using System.IO;
using Android.App;
using Android.Runtime;
using Xunit;

namespace Cyrodor.FileSystem.Android.Implementation.Tests
{
    /// <summary>
    /// Each test gets an empty data folder for the app's files.
    /// </summary>
    public class FileSystemAndroidTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so every test gets its own
        /// folder. The N format gives 32 hex digits with no hyphens.
        /// </summary>
        private readonly string dataDirectory = Path.Combine(Path.GetTempPath(), "fs-android-" + Guid.NewGuid().ToString("N"));

        public FileSystemAndroidTests()
        {
            // The data directory is static, so it must be set before any file system is built.
            // Every instance made later in this test then stores under this folder.
            global::Android.Content.Context.DataDirectory = dataDirectory;
        }

        public void Dispose()
        {
            // The delete is recursive, so the files folder and its index go with the data folder.
            Directory.Delete(dataDirectory, true);
        }

        private string FilesDir
        {
            get { return Path.Combine(dataDirectory, "files"); }
        }

        /// <summary>
        /// Each call makes a new instance that knows only what Load reads from disk, so comparing
        /// two instances shows what was saved. The zero handle with DoNotTransfer means no JNI
        /// reference is owned or released. Only the name InitialData maps to a raw resource id; any
        /// other name gets 0.
        /// </summary>
        private static FileSystemAndroid LoadFileSystem()
        {
            var fileSystem = new FileSystemAndroid(new Application(IntPtr.Zero, JniHandleOwnership.DoNotTransfer))
            {
                GetRawResourceId = name => name == "InitialData" ? Resource.Raw.InitialData : 0
            };
            fileSystem.Load();
            return fileSystem;
        }

        [Fact]
        public void WrittenFileIsListedInTheSavedIndexAndReadBackByTheNextLoad()
        {
            var fileSystem = LoadFileSystem();
            // The folder is given as /songs/ here and as /songs below, so both forms must name the
            // same entry.
            fileSystem.WriteFile(fileSystem.GetLocalFile("/songs/", "PackageStatus.xml"), "<status/>");

            var reloaded = LoadFileSystem();
            var file = reloaded.GetLocalFile("/songs", "PackageStatus.xml");

            Assert.True(file.Exists);
            // 9 is the character count of <status/>.
            Assert.Equal(9, file.Size);
            Assert.Equal("<status/>", reloaded.ReadFileAsString(file));
            // The folder and the name are joined with an underscore into one flat file name.
            Assert.True(File.Exists(Path.Combine(FilesDir, "songs_PackageStatus.xml")));
            Assert.Contains("fileCount=\"1\"", File.ReadAllText(Path.Combine(FilesDir, "FileSystem.xml")));

            // A longer text written through a new descriptor of the same file is read back whole,
            // and the date set on it keeps its milliseconds.
            var modified = new DateTime(2026, 12, 14, 10, 20, 30, 456, DateTimeKind.Utc);
            reloaded.WriteFile(reloaded.GetLocalFile("/songs", "PackageStatus.xml"), "<status version=\"2\"/>");
            reloaded.GetFile("/songs", "PackageStatus.xml").SetLastModified(modified);
            var again = LoadFileSystem();
            file = again.GetLocalFile("/songs", "PackageStatus.xml");
            Assert.Equal("<status version=\"2\"/>", again.ReadFileAsString(file));
            // DateTime equality compares ticks only, so this checks that the milliseconds survived
            // the saved index, not the Kind.
            Assert.Equal(modified, file.LastModified);
        }

        [Fact]
        public void CopyRenameAndRemoveKeepTheTreeAndTheDataInStep()
        {
            var fileSystem = LoadFileSystem();
            var original = fileSystem.GetLocalFile("/", "a.txt");
            fileSystem.WriteFile(original, "alpha");

            var copy = fileSystem.GetLocalFile("/backup", "a.txt");
            fileSystem.CopyTo(original, copy);
            var renamed = fileSystem.GetLocalFile("/", "b.txt");
            fileSystem.MoveTo(original, renamed);

            // backup_a.txt is also the stored name of /backup/a.txt, as the check after its
            // removal shows, so this rename is refused.
            Assert.Throws<ArgumentException>(() => renamed.ChangeName("backup_a.txt"));

            var reloaded = LoadFileSystem();
            Assert.False(reloaded.GetLocalFile("/", "a.txt").Exists);
            Assert.Equal("alpha", reloaded.ReadFileAsString(reloaded.GetLocalFile("/", "b.txt")));
            Assert.Equal("alpha", reloaded.ReadFileAsString(reloaded.GetLocalFile("/backup", "a.txt")));

            reloaded.RemoveFile(reloaded.GetLocalFile("/backup", "a.txt"));
            Assert.False(File.Exists(Path.Combine(FilesDir, "backup_a.txt")));
            // Only b.txt is left in the saved index.
            Assert.Equal(1, LoadFileSystem().GetCurrentNumberOfFiles());
            // Removing an entry that is already gone throws instead of doing nothing.
            Assert.Throws<ArgumentException>(() => reloaded.RemoveFile(reloaded.GetLocalFile("/backup", "a.txt")));
        }

        [Fact]
        public void RawResourceOfTheApkIsCopiedToStorageButNeverWritten()
        {
            var fileSystem = LoadFileSystem();
            var apkFile = fileSystem.GetApkFile("/", "InitialData");
            var local = fileSystem.GetLocalFile("/", "PackageCategoryStatus.xml");

            // The source bytes come from the raw resource id that GetRawResourceId gives for
            // InitialData.
            fileSystem.CopyTo(apkFile, local);

            // The copy keeps the text exactly, trailing newline included.
            Assert.Equal("<PackageCategoryStatus version=\"1\" />\n", fileSystem.ReadFileAsString(local));
            using (var reader = new StreamReader(fileSystem.ReadFileAsStream(apkFile)))
            {
                Assert.StartsWith("<PackageCategoryStatus", reader.ReadToEnd());
            }
            // Files from the apk are read only, so a write to one throws.
            Assert.Throws<ArgumentException>(() => fileSystem.WriteFile(apkFile, "x"));
        }

        [Fact]
        public void CorruptIndexIsReplacedByTheBackupFromBeforeTheLastSave()
        {
            var fileSystem = LoadFileSystem();
            fileSystem.WriteFile(fileSystem.GetLocalFile("/", "first.txt"), "1");
            fileSystem.WriteFile(fileSystem.GetLocalFile("/", "second.txt"), "2");
            // The index breaks off after its first entry, so loading it throws partway.
            var index = File.ReadAllText(Path.Combine(FilesDir, "FileSystem.xml"));
            // The cut ends two characters past the first />, which keeps the whole first
            // self-closing entry and drops everything after it.
            File.WriteAllText(Path.Combine(FilesDir, "FileSystem.xml"), index.Substring(0, index.IndexOf("/>") + 2));

            // Load falls back to the index saved after the first write, which lists first.txt
            // alone.
            var reloaded = LoadFileSystem();

            Assert.True(reloaded.GetLocalFile("/", "first.txt").Exists);
            Assert.False(reloaded.GetLocalFile("/", "second.txt").Exists);
            Assert.Equal(1, reloaded.GetCurrentNumberOfFiles());
        }
    }
}
