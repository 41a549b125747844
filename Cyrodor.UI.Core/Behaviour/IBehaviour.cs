using Cyrodor.UI.Core.Component;
using Stingray.Utils.API;

namespace Cyrodor.UI.Core.Behaviour
{
	/// <summary>
	/// Lifecycle hooks a page forwards to each behaviour it was given through AddBehaviour.
	/// </summary>
	public interface IBehaviour
	{
		#region Methods

		/// <summary>
		/// Allow the setting of a destroy action specific to each view
		/// </summary>
		void Destroy();

		/// <summary>
		/// Do binding for each specific model class.
		/// </summary>
		void DoBinding(Binding bindingView);

		/// <summary>
		/// Allow the setting of a create action. 
		/// </summary>
		void OnCreate();

		/// <summary>
		/// Allow the setting of a pause action specific to each view.
		/// </summary>
		void Pause();

		/// <summary>
		/// Allow the setting of a resume action specific to each view.
		/// </summary>
		void Resume();

		/// <summary>
		/// Lets a behaviour adjust the page header; implementations may leave it empty.
		/// </summary>
		void UpdateHeader(IStingrayHeader header);

		#endregion
	}
}
