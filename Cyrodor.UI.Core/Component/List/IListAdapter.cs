using System;
using Stingray.Utils.API;

namespace Cyrodor.UI.Core.Component.List
{
	/// <summary>
	/// Supplies the cells, sizes, paging and selection behaviour of a native list.
	/// </summary>
	public interface IListAdapter
	{
		#region Properties

		IAnimatedListSelector AnimatedSelector { get; set; }

		Func<ICellModel, ICellViewModel> CreateCellViewModel { get; set; }

		IStingrayText EmptyView { get; set; }

		bool HighlightSelection { get; set; }

		/// <summary>
		/// Position of the cell highlighted at start.
		/// </summary>
		int InitialHighlightPosition { get; set; }

		IReadOnlyStingrayList<ICellModel> ItemList { get; set; }

		bool PagingEnabled { set; }

		bool SelectAllCells { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// Paging asks hasNextPage and then calls getNextPage to load more items.
		/// </summary>
		void EnablePaging(Func<bool> hasNextPage, Action getNextPage);

		/// <summary>
		/// Return the height of the specified cell in unit dip
		/// </summary>
		/// <returns>The cell height.</returns>
		/// <param name="position">The position at which the cell will be in the list.</param>
		float GetCellHeight(int position);

		/// <summary>
		/// reusableNativeCell is a recycled cell to fill; it can be refilled with a new position.
		/// </summary>
		ICellView GetCellView(ICellView reusableNativeCell, int position);

		int GetItemCount();

		/// <summary>
		/// The sender is the clicked cell view.
		/// </summary>
		void OnItemClick(ICellView sender);

		void Release();
		#endregion
	}
}
