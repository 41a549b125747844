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
        private readonly string dataDirectory = Path.Combine(Path.GetTempPath(), "fs-android-" + Guid.NewGuid().ToString("N"));

        public FileSystemAndroidTests()
        {
            global::Android.Content.Context.DataDirectory = dataDirectory;
        }

        public void Dispose()
        {
            Directory.Delete(dataDirectory, true);
        }

        private string FilesDir
        {
            get { return Path.Combine(dataDirectory, "files"); }
        }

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
            fileSystem.WriteFile(fileSystem.GetLocalFile("/songs/", "PackageStatus.xml"), "<status/>");

            var reloaded = LoadFileSystem();
            var file = reloaded.GetLocalFile("/songs", "PackageStatus.xml");

            Assert.True(file.Exists);
            Assert.Equal(9, file.Size);
            Assert.Equal("<status/>", reloaded.ReadFileAsString(file));
            Assert.True(File.Exists(Path.Combine(FilesDir, "songs_PackageStatus.xml")));
            Assert.Contains("fileCount=\"1\"", File.ReadAllText(Path.Combine(FilesDir, "FileSystem.xml")));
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

            var reloaded = LoadFileSystem();
            Assert.False(reloaded.GetLocalFile("/", "a.txt").Exists);
            Assert.Equal("alpha", reloaded.ReadFileAsString(reloaded.GetLocalFile("/", "b.txt")));
            Assert.Equal("alpha", reloaded.ReadFileAsString(reloaded.GetLocalFile("/backup", "a.txt")));

            reloaded.RemoveFile(reloaded.GetLocalFile("/backup", "a.txt"));
            Assert.False(File.Exists(Path.Combine(FilesDir, "backup_a.txt")));
            Assert.Equal(1, LoadFileSystem().GetCurrentNumberOfFiles());
            Assert.Throws<ArgumentException>(() => reloaded.RemoveFile(reloaded.GetLocalFile("/backup", "a.txt")));
        }

        [Fact]
        public void RawResourceOfTheApkIsCopiedToStorageButNeverWritten()
        {
            var fileSystem = LoadFileSystem();
            var apkFile = fileSystem.GetApkFile("/", "InitialData");
            var local = fileSystem.GetLocalFile("/", "PackageCategoryStatus.xml");

            fileSystem.CopyTo(apkFile, local);

            Assert.Equal("<PackageCategoryStatus version=\"1\" />\n", fileSystem.ReadFileAsString(local));
            using (var reader = new StreamReader(fileSystem.ReadFileAsStream(apkFile)))
            {
                Assert.StartsWith("<PackageCategoryStatus", reader.ReadToEnd());
            }
            Assert.Throws<ArgumentException>(() => fileSystem.WriteFile(apkFile, "x"));
        }

        [Fact]
        public void CorruptIndexIsReplacedByTheBackupFromBeforeTheLastSave()
        {
            var fileSystem = LoadFileSystem();
            fileSystem.WriteFile(fileSystem.GetLocalFile("/", "first.txt"), "1");
            fileSystem.WriteFile(fileSystem.GetLocalFile("/", "second.txt"), "2");
            File.WriteAllText(Path.Combine(FilesDir, "FileSystem.xml"), "<FileInfoCollection fileCount=\"7\">");

            var reloaded = LoadFileSystem();

            Assert.True(reloaded.GetLocalFile("/", "first.txt").Exists);
            Assert.False(reloaded.GetLocalFile("/", "second.txt").Exists);
            Assert.Equal(1, reloaded.GetCurrentNumberOfFiles());
        }
    }
}
