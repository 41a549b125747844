/*
 * Registers the app's object factory entries once per process: it first runs the shared
 * FactorySetup with the application context and threads, then maps each interface or type to a
 * lambda that builds the Android or karaoke-specific controller, view, command manager, page or
 * parallax object that later ObjectFactory requests receive.
 */
using Android.Content;
using Cyrodor.Threading.Core;
using Cyrodor.UI.Android.API.Component;
using Cyrodor.UI.Android.API.Factory;
using Cyrodor.UI.Android.Implementation.Monitor;
using Cyrodor.UI.Core.Parallax;
using Cyrodor.UI.Core.Component;
using Stingray.Utils.API;
using ZenroVik.Android.Pages;

namespace ZenroVik.Android
{
	public static class KaraokeFactorySetup
	{
		private static bool _initialized;

		public static void Setup(Context applicationContext, ActivityMonitor activityMonitor, IThreads threads)
		{
			if (!_initialized)
			{
				// The flag is set before any registration, so every later call skips the whole
				// block.
				_initialized = true;
				FactorySetup.Setup(applicationContext, threads);

				ObjectFactory.AddItem<IStingrayViewController>(() => new StingrayUIViewController());
				ObjectFactory.AddItem<IViewNativeImpl>(() => new StingrayNativeViewAndroid());

				ObjectFactory.AddItem<CommandManager>(() => new CommandManager());

				ObjectFactory.AddItem<ISplashPage>(() => new SplashScreenPage());
				ObjectFactory.AddItem<IMainMenuPage>(() => new MainMenuPage());
				ObjectFactory.AddItem<IKaraokePlayerTitlePage>(() => new KaraokePlayerTitlePage());
				ObjectFactory.AddItem<IKaraokePlayerPage>(() => new KaraokePlayerPage());

				ObjectFactory.AddItem<StingrayParallax>(() => new StingrayParallax());
			}
		}
	}
}
