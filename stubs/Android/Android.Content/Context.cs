// Stand-in for the Android platform (not Mono.Android): contexts, intents, broadcasts and the app's data folders.
using System;
using System.IO;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    public enum FileCreationMode
    {
        Private = 0
    }

    /// <summary>
    /// Every context shares the one app: its resources, assets, package and data folder
    /// (DataDirectory: files/, cache/, shared_prefs/, external/).
    /// </summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string TelephonyService = "phone";
        public const string AudioService = "audio";

        private static readonly AssetManager assets = new AssetManager();
        private static readonly Resources.Theme theme = new Resources.Theme();
        private static readonly ContentResolver contentResolver = new ContentResolver();
        private static string dataDirectory;

        protected Context()
        {
        }

        protected Context(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        /// <summary>
        /// The app's data folder; by default $ANDROID_DATA_DIR, else ./android-data.
        /// </summary>
        public static string DataDirectory
        {
            get
            {
                return dataDirectory
                    ?? Environment.GetEnvironmentVariable("ANDROID_DATA_DIR")
                    ?? Path.Combine(Directory.GetCurrentDirectory(), "android-data");
            }
            set { dataDirectory = value; }
        }

        public virtual Context ApplicationContext
        {
            get { return App.Application.Context; }
        }

        public Resources Resources
        {
            get { return Resources.System; }
        }

        public AssetManager Assets
        {
            get { return assets; }
        }

        public Resources.Theme Theme
        {
            get { return theme; }
        }

        public ContentResolver ContentResolver
        {
            get { return contentResolver; }
        }

        public PackageManager PackageManager
        {
            get { return PackageManager.Instance; }
        }

        public string PackageName
        {
            get { return PackageManager.Instance.PackageName; }
        }

        public Java.IO.File FilesDir
        {
            get { return Folder("files"); }
        }

        public Java.IO.File CacheDir
        {
            get { return Folder("cache"); }
        }

        /// <summary>
        /// In this stub, external files live under the data folder's external/files and not on
        /// shared external storage as on Android.
        /// </summary>
        public Java.IO.File GetExternalFilesDir(string type)
        {
            return Folder(type == null ? Path.Combine("external", "files") : Path.Combine("external", "files", type));
        }

        public bool DeleteFile(string name)
        {
            var path = Path.Combine(FilesDir.AbsolutePath, name);
            if (!File.Exists(path))
                return false;
            File.Delete(path);
            return true;
        }

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            return SharedPreferences.Get(Path.Combine(Folder("shared_prefs").AbsolutePath, name + ".xml"));
        }

        /// <summary>
        /// Only the telephony and audio names give a service in this stub, and each call gives a
        /// new one; any other name gives null, whereas Android returns many other system services.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case TelephonyService:
                    return new Telephony.TelephonyManager();
                case AudioService:
                    return new Media.AudioManager();
                default:
                    return null;
            }
        }

        /// <summary>
        /// An intent aimed at a BroadcastReceiver class (SetClass) is delivered to a new instance of
        /// it on the main looper; others are only logged.
        /// </summary>
        public void SendBroadcast(Intent intent)
        {
            Util.Log.Info("ActivityManager", "broadcast " + intent.Action + (intent.Class != null ? " to " + intent.Class.FullName : ""));
            // Receivers registered for the action or matched through manifest intent filters
            // receive nothing here, unlike on Android; only an explicit, non-abstract receiver
            // class set with SetClass is created and called.
            if (intent.Class != null && typeof(BroadcastReceiver).IsAssignableFrom(intent.Class) && !intent.Class.IsAbstract)
            {
                var receiver = (BroadcastReceiver)Activator.CreateInstance(intent.Class);
                new Handler(Looper.MainLooper).Post(() => receiver.OnReceive(this, intent));
            }
        }

        private static Java.IO.File Folder(string name)
        {
            var path = Path.Combine(DataDirectory, name);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }
    }

    public sealed class ContentResolver : Java.Lang.Object
    {
        internal ContentResolver()
        {
        }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMediaButton = "android.intent.action.MEDIA_BUTTON";

        private readonly System.Collections.Generic.Dictionary<string, IParcelable> extras = new System.Collections.Generic.Dictionary<string, IParcelable>();

        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; set; }

        internal Type Class { get; private set; }

        public Intent SetClass(Context packageContext, Type cls)
        {
            Class = cls;
            return this;
        }

        public Intent PutExtra(string name, IParcelable value)
        {
            extras[name] = value;
            return this;
        }

        public IParcelable GetParcelableExtra(string name)
        {
            return extras.TryGetValue(name, out var value) ? value : null;
        }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class OperationApplicationException : Exception
    {
        public OperationApplicationException(string message) : base(message)
        {
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}
