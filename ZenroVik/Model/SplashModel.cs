/*
 * Splash screen view model whose OnComplete moves to the main menu through the command manager.
 */
using Cyrodor.FileSystem;
using Cyrodor.UI.Core;
using Cyrodor.UI.Core.Component;
using Stingray.Utils.API;
using Stingray.Utils.API.Collections;
using ZenroVik.Deployment;


namespace ZenroVik.Model
{
	public class SplashModel : KaraokeViewModel
	{
		public void OnComplete(){
			CommandManager.NavigateToMainMenu ();
		}

	}
}
