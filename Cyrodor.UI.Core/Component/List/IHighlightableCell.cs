/*
 * Cell that reacts when it becomes selected or deselected.
 */
namespace Cyrodor.UI.Core.Component.List
{
	public interface IHighlightableCell
	{
		#region Methods

		void OnCellSelection();

		void OnCellDeselection();

		#endregion
	}
}
