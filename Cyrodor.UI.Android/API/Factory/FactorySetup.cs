/*
 * Registers the Android implementations that ObjectFactory hands out for maintenance message
 * requests, audio playback and the file and memory image caches. The _initialized guard makes
 * later calls do nothing, so the context and threads from the first call stay captured in the
 * creation delegates.
 */
using Android.Content;
using Android.OS;
using MeldaVex.API;
using MeldaVex.API.Cache;
using Cyrodor.Threading.Core;
using Cyrodor.UI.Android.API.Caches;
using Cyrodor.UI.Android.Implementation.Player;
using Cyrodor.UI.Core.Players;
using Stingray.Utils.API;
using Object = Java.Lang.Object;

namespace Cyrodor.UI.Android.API.Factory
{
    public static class FactorySetup
    {
        public static void Setup(Context applicationContext, IThreads threads)
        {
            if (!_initialized)
            {
                _initialized = true;
                ObjectFactory.AddItem<IMaintenanceMessageRequest>(() => new MaintenanceMessageRequest());

                // Devices at API level 18 or higher get the queued player; older ones get the
                // direct implementation.
                if ((int) Build.VERSION.SdkInt >= 18)
                {
                    ObjectFactory.AddItem<IAudioPlayer>(() => new AudioPlayerQueue(threads));
                }
                else
                {
                    ObjectFactory.AddItem<IAudioPlayer>(() => new AudioPlayerImpl(applicationContext, threads));
                }
                ObjectFactory.AddItem<CyrodorFileSystemCache>(() => new StingrayAndroidImageFileCache(applicationContext));
                ObjectFactory.AddItem<CyrodorCache>(() => new AndroidImageCache());
            }
        }

        private static bool _initialized;
    }
}
