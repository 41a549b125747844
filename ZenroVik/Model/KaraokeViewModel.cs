/*
 * Base for the screen view models: holds the command manager used for navigation and routes
 * CreationCompleted to the overridable OnCreationCompleted hook.
 */
using Cyrodor.FileSystem;
using Cyrodor.UI.Core;
using Stingray.Utils.API;


namespace ZenroVik.Model
{
	public class KaraokeViewModel : ViewModel
	{

		internal virtual CommandManager CommandManager { get; set; }
   

		internal KaraokeViewModel() {
		}

		internal virtual void CreationCompleted() {
			OnCreationCompleted();
		}

		protected virtual void OnCreationCompleted() {
		}


	}

	
}
