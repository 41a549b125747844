/*
 * Owns the single CommandManager and ModelFactory and wires them together. The constructor gives
 * the command manager to the factory, and Setup later gives the factory the thread queues and the
 * command manager its UI queue.
 */
using System;
using Stingray.Utils.API;
using ZenroVik.Model;
using Cyrodor.UI.Core;
using Cyrodor.Threading.Core;

namespace ZenroVik
{
	internal class KaraokeUIImpl
	{
		private readonly CommandManager commandManager;
		private readonly ModelFactory modelFactory;
		private IThreads threads;

		/// <summary>
		/// Gets the command manager.
		/// </summary>
		/// <value>The command manager.</value>
		public virtual CommandManager CommandManager
		{ get { return this.commandManager; } }

		/// <summary>
		/// Initializes a new instance of the ZenroVik.KaraokeUIImpl class.
		/// </summary>
		public KaraokeUIImpl()
		{
			this.commandManager = ObjectFactory.CreateAbstract<CommandManager>();

			this.modelFactory = ObjectFactory.Create<ModelFactory>();
			this.modelFactory.CommandManager = commandManager;
		}
			
		/// <summary>
		/// Creates the view model.
		/// </summary>
		/// <returns>The view model.</returns>
		/// <param name="viewModelType">View model type.</param>
		public virtual ViewModel CreateViewModel(Type viewModelType)
		{
			return modelFactory.CreateViewModel (viewModelType);
		}

		/// <summary>
		/// Must run before CreateViewModel or any navigation call; until then the factory's Threads
		/// and the command manager's UiThread are null.
		/// </summary>
		public void Setup(IThreads threadQueues)
		{
			this.threads = threadQueues;
			this.modelFactory.Threads = this.threads;
			this.CommandManager.UiThread = threads.Ui;
		}
	}
}
