/*
 * Gives the outside world a thin public front over KaraokeUIImpl. The field initializer creates
 * the implementation before the constructor hands it the thread queues, and view model creation
 * and the command manager are forwarded to it.
 */
using System;
using Cyrodor.UI.Core.Component;
using Stingray.Utils.API;
using Cyrodor.Threading.Core;
using ZenroVik.Model;
using Cyrodor.UI.Core;

namespace ZenroVik
{
	public class KaraokeUI
	{
		/// <summary>
		/// Gets the command manager.
		/// </summary>
		/// <value>The command manager.</value>
		public CommandManager CommandManager { get { return karaokeUI.CommandManager; } }

		/// <summary>
		/// The karaoke UI.
		/// </summary>
		private readonly KaraokeUIImpl karaokeUI = ObjectFactory.Create<KaraokeUIImpl>();


		/// <summary>
		/// Initializes a new instance of the <see cref="ZenroVik.KaraokeUI"/> class.
		/// </summary>
		/// <param name="threads">Threads.</param>
		public KaraokeUI(IThreads threads)
		{
			// Runs here so that view models created later already receive the thread queues.
			karaokeUI.Setup(threads);
		}

		public ViewModel CreateViewModel(Type viewModelType)
		{
			return karaokeUI.CreateViewModel (viewModelType);
		}
	}
}
