/*
 * View model for the title screen; StartPlayer opens the player with the key passed to it, not
 * with the SongPackageKey property.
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
	public class KaraokePlayerTitleModel : KaraokeViewModel
	{

		public String SongPackageKey { get; set; }

		public void StartPlayer(String currentKey){
			CommandManager.NavigateToKaraokePlayer(currentKey);
		}
	}
}
