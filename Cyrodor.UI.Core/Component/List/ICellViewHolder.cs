/*
 * Holds a cell view and its view model, builds content, sets accessibility label.
 */
namespace Cyrodor.UI.Core.Component.List
{
	public interface ICellViewHolder
	{
		ICellView View { get; }

		ICellViewModel ViewModel { get; set; }

		void CreateContent();

		void SetAccessibilityLabel(string label);
	}
}
