/*
 * Display states an element can take through IStingrayVisibility.VisibilityState.
 */
namespace Cyrodor.UI.Core.Component
{
	public enum Visibility
	{
		Visible,
		Invisible,
		Gone
	}
}
