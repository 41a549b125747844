using Cyrodor.Threading.Core;
using Stingray.Utils.API;

namespace Cyrodor.UI.Core
{
	/// <summary>
	/// Base of the view models: the page binds to its property changes, and passes on its pause,
	/// resume and destruction.
	/// </summary>
	public class ViewModel : NotifyProperty, IViewModel
	{
		#region Properties

		/// <summary>
		/// The queues the model and its page work on; set by whoever creates the model.
		/// </summary>
		public IThreads Threads { get; set; }

		#endregion

		#region Methods

		public virtual void Pause()
		{
		}

		public virtual void Release()
		{
		}

		public virtual void Resume()
		{
		}

		#endregion
	}
}
