// Stand-in for Firebase Analytics (not the Firebase SDK): it sends nothing, it prints each event
// and user property it receives on the console.
using System;
using System.Globalization;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Firebase.Analytics
{
    /// <summary>
    /// The app's analytics: one instance, which prints a line per call, for example
    /// "Analytics: LogEvent Play {songId=765, durationPlay=12}".
    /// </summary>
    public sealed class FirebaseAnalytics : Java.Lang.Object
    {
        private static readonly FirebaseAnalytics instance = new FirebaseAnalytics();

        private FirebaseAnalytics()
        {
        }

        public static FirebaseAnalytics GetInstance(Context context)
        {
            return instance;
        }

        /// <summary>
        /// An event with its parameters; a null bundle is an event without parameters.
        /// </summary>
        public void LogEvent(string name, Bundle @params)
        {
            Console.WriteLine("Analytics: LogEvent " + name + (@params == null ? "" : " " + Format(@params)));
        }

        public void SetUserProperty(string name, string value)
        {
            Console.WriteLine("Analytics: SetUserProperty " + name + "=" + value);
        }

        /// <summary>
        /// The parameters in the order they were put, as {key=value, ...}; a value that is not a
        /// string is an int.
        /// </summary>
        private static string Format(Bundle bundle)
        {
            return "{" + string.Join(", ", bundle.KeySet().Select(key =>
                key + "=" + (bundle.GetString(key) ?? bundle.GetInt(key).ToString(CultureInfo.InvariantCulture)))) + "}";
        }
    }
}
