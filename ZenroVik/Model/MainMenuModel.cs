/*
 * Main menu view model; PlaySong opens the title screen for the given song package key through the
 * command manager.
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
	public class MainMenuModel : KaraokeViewModel
	{

		public void PlaySong(String songPackageKey) {
			CommandManager.NavigateToKaraokePlayerTitle(songPackageKey);
		}

	}
}
