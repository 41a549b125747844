/*
 * Page with a native object, view model and behaviours, plus create, pause, resume and destroy
 * steps.
 */
using Cyrodor.UI.Core.Behaviour;

namespace Cyrodor.UI.Core.Component
{
	public interface IStingrayPage
	{
		object NativeObject { get; set; }

		string PageID { get; set; }

		ViewModel ViewModel { get; set; }

		void AddBehaviour(IBehaviour behaviour);

		void CreateView();

		void Destroy();

		void Pause();

		void Resume();

		void UpdateHeader(IStingrayHeader header);
	}
}
