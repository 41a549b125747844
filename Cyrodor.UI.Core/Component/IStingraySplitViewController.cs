/*
 * View controller holding a split-page behaviour and able to swap its detail page.
 */
using Cyrodor.UI.Core.Behaviour;

namespace Cyrodor.UI.Core.Component
{
	public interface IStingraySplitViewController : IStingrayViewController
	{
		SplitPageBaseBehaviour SplitPageBehaviour { get; set; }

		void SetDetailPage(IStingrayPage detailPage, bool animated);
	}
}
