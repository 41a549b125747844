using System;
using System.IO;
using Android.Content;
using Cyrodor.FileSystem.Android.Implementation;
using ZenroVik.Android.Implementations;

namespace ZenroVik.Tests
{
    /// <summary>
    /// The app's file system on the Android stand-in, in a data folder of its own, set up as the
    /// app's first start does: FileSystem.xml from the shipped copy, then loaded.
    /// </summary>
    internal sealed class AndroidDevice : IDisposable
    {
        private readonly string dataDirectory = Path.Combine(Path.GetTempPath(), "zenrovik-device-" + Guid.NewGuid().ToString("N"));

        public AndroidDevice()
        {
            Context.DataDirectory = dataDirectory;
            var application = new global::Android.App.Application(IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
            File.WriteAllText(Path.Combine(application.FilesDir.AbsolutePath, "FileSystem.xml"), FileSystemXmlString.FileSystemXml);
            FileSystem = new FileSystemAndroid(application);
            FileSystem.Load();
        }

        public FileSystemAndroid FileSystem { get; private set; }

        public void Dispose()
        {
            Directory.Delete(dataDirectory, true);
        }
    }
}
