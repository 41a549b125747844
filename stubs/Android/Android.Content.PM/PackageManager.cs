// Stand-in for the Android platform (not Mono.Android): the package manager, reading the app's AndroidManifest.xml.
using System;
using System.IO;
using System.Xml.Linq;
using Android.Content.Res;

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Keyboard = 16,
        KeyboardHidden = 32,
        Orientation = 128,
        ScreenSize = 1024
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1
    }

    [Flags]
    public enum PackageInfoFlags
    {
        None = 0
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }

        public int VersionCode { get; set; }
    }

    /// <summary>
    /// Knows the one app, from the AndroidManifest.xml beside its assembly (package,
    /// android:versionCode); without a manifest, version 1.
    /// </summary>
    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();
        private static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

        private PackageInfo info;

        private PackageManager()
        {
        }

        internal string PackageName
        {
            get { return Info.PackageName; }
        }

        private PackageInfo Info
        {
            get
            {
                if (info == null)
                {
                    var path = Path.Combine(ResourceTable.AppDirectory, "AndroidManifest.xml");
                    var manifest = File.Exists(path) ? XDocument.Load(path).Root : new XElement("manifest");
                    info = new PackageInfo
                    {
                        PackageName = (string)manifest.Attribute("package") ?? ResourceTable.ResourceClass.Assembly.GetName().Name,
                        VersionCode = (int?)manifest.Attribute(android + "versionCode") ?? 1
                    };
                }
                return info;
            }
        }

        /// <summary>
        /// Only the app's own package is known here, so any other name throws
        /// NameNotFoundException, whereas Android looks up any installed package; the flags are
        /// ignored.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != PackageName)
                throw new NameNotFoundException(packageName);
            return Info;
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }
}
