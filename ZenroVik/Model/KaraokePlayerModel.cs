/*
 * View model for the player screen that holds a song package key; Back returns to the main menu
 * through its command manager.
 */
using System;
using Cyrodor.FileSystem;
using Cyrodor.UI.Core;
using Cyrodor.UI.Core.Component;
using Stingray.Utils.API;
using Stingray.Utils.API.Collections;
using ZenroVik.Deployment;


namespace ZenroVik.Model
{
	public class KaraokePlayerModel : KaraokeViewModel
	{
		public String SongPackageKey { get; set; }

		public void Back(){
			CommandManager.GoBackToMainMenu ();
		}

	}
}
