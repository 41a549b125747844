/*
 * Implemented by a split view's main page to hear when its detail page changes.
 */
namespace Cyrodor.UI.Core.Component
{
	public interface IStingrayDetailViewChangeDelegate
	{
		void DetailViewChanged(IStingrayPage detailView);
	}
}
