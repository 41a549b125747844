// Stand-in for the Android platform (not Mono.Android): build information, bundles and parcelables.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Runtime;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        JellyBeanMr2 = 18,
        Kitkat = 19,
        Lollipop = 21,
        M = 23,
        N = 24,
        O = 26,
        P = 28
    }

    public enum WakeLockFlags
    {
        Partial = 1
    }

    public interface IParcelable : IJavaObject
    {
    }

    public static class Build
    {
        public static string Manufacturer
        {
            get { return "Stand-in"; }
        }

        public static string Model
        {
            get { return "Android stand-in"; }
        }

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt
            {
                // Always P (API 28) here, whatever the device, so checks against later version
                // codes take the older branch.
                get { return BuildVersionCodes.P; }
            }
        }
    }

    public sealed class Bundle : Java.Lang.Object, IParcelable
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void PutString(string key, string value)
        {
            values[key] = value;
        }

        public void PutInt(string key, int value)
        {
            values[key] = value;
        }

        public string GetString(string key)
        {
            return values.TryGetValue(key, out var value) ? value as string : null;
        }

        public int GetInt(string key)
        {
            return values.TryGetValue(key, out var value) && value is int i ? i : 0;
        }

        public ICollection<string> KeySet()
        {
            return values.Keys;
        }
    }
}
