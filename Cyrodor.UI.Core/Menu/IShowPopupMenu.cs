using System.Collections.Generic;

namespace Cyrodor.UI.Core.Menu
{
	/// <summary>
	/// Contains a popup menu
	/// </summary>
	public interface IShowPopupMenu
	{
		#region Methods

		/// <summary>
		/// Displays a popup on top of the given anchorView based on the items contained in models
		/// </summary>
		/// <param name="itemList">The items you want to display in the menu</param>
		/// <param name="anchorView">The native view the popup will pass over the menu</param>
		void Show(IList<PopupMenuItem> itemList, object anchorView);

		/// <summary>
		/// Like the two-argument Show, with headerView shown above the menu items.
		/// </summary>
		void Show(IList<PopupMenuItem> itemList, object anchorView, object headerView);

		#endregion
	}
}
