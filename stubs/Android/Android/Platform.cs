// Stand-in for the Android platform (not Mono.Android): framework resource ids, Uri, settings, telephony, text filters and data set observers in their plainest form.
using System;
using Android.Content;
using Android.Runtime;

namespace Android
{
    /// <summary>
    /// The framework's own resource ids (android.R).
    /// </summary>
    public sealed class Resource
    {
        public sealed class Id
        {
            public const int Content = 16908290;
            public const int Message = 16908299;
            public const int Button1 = 16908313;
            public const int Button2 = 16908314;
        }
    }
}

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object
    {
        private readonly string text;

        private Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        /// <summary>
        /// The path part, decoded (the whole string when it has no scheme).
        /// </summary>
        public string Path
        {
            get { return System.Uri.TryCreate(text, UriKind.Absolute, out var uri) ? uri.LocalPath : text; }
        }

        public override string ToString()
        {
            return text;
        }
    }
}

namespace Android.Net.Wifi
{
    public class WifiManager : Java.Lang.Object
    {
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            /// <summary>
            /// The device's android_id is a fixed value; other settings are unset (null).
            /// </summary>
            public static string GetString(ContentResolver resolver, string name)
            {
                return name == AndroidId ? "5a7d1e2c3b4f6a80" : null;
            }
        }
    }
}

namespace Android.Telephony
{
    /// <summary>
    /// A device without a SIM card: the operator name is empty.
    /// </summary>
    public class TelephonyManager : Java.Lang.Object
    {
        public string SimOperatorName
        {
            get { return string.Empty; }
        }
    }
}

namespace Android.Text
{
    public class AfterTextChangedEventArgs : EventArgs
    {
    }

    public interface IInputFilter : IJavaObject
    {
    }

    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public InputFilterLengthFilter(int max)
        {
            Max = max;
        }

        public int Max { get; }
    }
}

namespace Android.Database
{
    public abstract class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged()
        {
        }

        public virtual void OnInvalidated()
        {
        }
    }
}
