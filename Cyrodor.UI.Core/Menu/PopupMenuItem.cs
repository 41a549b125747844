namespace Cyrodor.UI.Core.Menu
{
	/// <summary>
	/// One entry of a popup menu.
	/// </summary>
	public class PopupMenuItem
	{
	}
}
