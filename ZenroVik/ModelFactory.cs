/*
 * Creates view models by type, injecting the shared CommandManager and thread queues into each one
 * before signalling that creation is complete.
 */
using System;
using Cyrodor.UI.Core;
using Cyrodor.UI.Core.Players;
using Stingray.Utils.API;
using ZenroVik.Model;
using Cyrodor.Threading.Core;

namespace ZenroVik
{
	/// <summary>
	/// Model factory.
	/// </summary>
	internal class ModelFactory
	{
		#region PROPERTIES
		internal virtual IAudioPlayer AudioPlayer { get; set; }

		internal virtual CommandManager CommandManager { get; set; }

		/// <summary>
		/// Gets or sets the threads.
		/// </summary>
		/// <value>The threads.</value>
		internal virtual IThreads Threads { get; set; }
		#endregion

		/// <summary>
		/// Creates the view model.
		/// </summary>
		/// <returns>The view model.</returns>
		public virtual TViewModel CreateViewModel<TViewModel>() where TViewModel : KaraokeViewModel
		{
			return (TViewModel)CreateViewModel(typeof(TViewModel));
		}

		public virtual KaraokeViewModel CreateViewModel(Type viewModelType)
		{
			// The requested type must derive from KaraokeViewModel, or this cast throws
			// InvalidCastException.
			KaraokeViewModel model = (KaraokeViewModel)ObjectFactory.Create(viewModelType);
			model.CommandManager = CommandManager;
			model.Threads = Threads;
			// Called only after injection, so the model can already rely on CommandManager and
			// Threads.
			model.CreationCompleted ();
			return model;
		}
	}
}
