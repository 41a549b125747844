/*
 * Cell view bound to one cell view model, releasable when no longer needed.
 */
namespace Cyrodor.UI.Core.Component.List
{
	public interface ICellView
	{
		ICellViewModel CellViewModel { get; set; }

		void Release();
	}
}
