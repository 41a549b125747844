/*
 * Controller of one page, created with a header, that reports visibility and lifecycle state and
 * has an Id.
 */
namespace Cyrodor.UI.Core.Component
{
	public interface IStingrayViewController
	{
		bool IsCurrentlyVisible { get; }

		IStingrayPage Page { get; }

		ControllerState State { get; }

		int Id { get; set; }

		void CreateViewController(IStingrayPage page, IStingrayHeader stingrayHeader);

		void Destroy();

		void Hide();

		void Pause();

		void Resume();
	}
}
