using System.ComponentModel;

namespace Cyrodor.UI.Core
{
	/// <summary>
	/// View model delegate.
	/// </summary>
	public interface IViewModel : INotifyPropertyChanged
	{
		#region Methods

		/// <summary>
		/// Pause the model.
		/// </summary>
		void Pause();

		/// <summary>
		/// Releases the model.
		/// </summary>
		void Release();

		/// <summary>
		/// Resume the model.
		/// </summary>
		void Resume();

		#endregion
	}
}
