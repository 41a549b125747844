/*
 * Selector told which cell is selected, passed as an untyped cell object.
 */
namespace Cyrodor.UI.Core.Component.List
{
	public interface IAnimatedListSelector
	{
		#region Methods

		void SelectedCell(object cell);

		#endregion
	}
}
