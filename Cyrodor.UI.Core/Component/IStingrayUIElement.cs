/*
 * Visible UI element that carries a string identifier, ElementId.
 */
namespace Cyrodor.UI.Core.Component
{
	public interface IStingrayUIElement : IStingrayVisibility
	{
		#region Properties

		string ElementId { get; set; }

		#endregion
	}
}
