using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Cyrodor.UI.Core.Menu;

namespace Cyrodor.UI.Android.API.Menu
{
    /// <summary>
    /// Popup menu shown for its anchor view. The context, anchor, optional header and item list are
    /// supplied through this contract before ShowMenu is called.
    /// </summary>
    public interface IContextualMenu
    {
        /// <summary>
        /// The anchor view.
        /// </summary>
        /// <value>The anchor view.</value>
        View AnchorView { get; set; }

        /// <summary>
        /// The context associated to the menu.
        /// </summary>
        /// <value>The context.</value>
        Context Context { get; set; }

        /// <summary>
        /// The header view of the menu.
        /// </summary>
        /// <value>The header view.</value>
        View HeaderView { get; set; }

        /// <summary>
        /// Sets the item list of the menu.
        /// </summary>
        /// <param name="itemList">Item list.</param>
        void SetItemList(IList<PopupMenuItem> itemList);

        /// <summary>
        /// Shows the menu for its anchor view.
        /// </summary>
        void ShowMenu();
    }
}
