/*
 * Sends finished song plays to Firebase Analytics. Init and OnLogStart do nothing, while OnLogStop
 * packs the play's song id, app type, seconds played, mix type and invariant-culture timestamp
 * into a Bundle and logs it as a Play event. Analytics must be assigned before the first stop is
 * logged.
 */
using Firebase.Analytics;
using ZenroVik.LogPlay;
using ZenroVik.Network.DataSources;
using Android.OS;
using Android.Runtime;
using Java.Lang;
using System.Globalization;

namespace ZenroVik.Android
{
    public class LogAnalyticsStrategy : ILogStrategy
    {
        public string Platform { get; set; }

        public string DeviceId { get; set; }

        public FirebaseAnalytics Analytics { get; set; }

        void ILogStrategy.Init()
        {

        }

        void ILogStrategy.OnLogStart(LogPlayItemDs item)
        {

        }

        void ILogStrategy.OnLogStop(LogPlayItemDs item)
        {
            var bundle = new Bundle();
            bundle.PutString("songId", item.SongId);
            bundle.PutString("appType", item.AppType.ToString());
            bundle.PutInt("durationPlay", item.DurationPlayedInSec);
            // Every mix type other than A is reported as "C".
            bundle.PutString("mixType", item.MixType == MixType.A ? "A" : "C");
            bundle.PutString("datePlayed", item.DatePlayed.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
            Analytics.LogEvent("Play", bundle);
        }
    }
}
