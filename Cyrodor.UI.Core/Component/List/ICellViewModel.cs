/*
 * View model behind one list cell: it takes a cell model, creates its view, handles clicks through
 * a settable action, and releases.
 */
using System;

namespace Cyrodor.UI.Core.Component.List
{
	public interface ICellViewModel
	{
		#region Properties

		ICellView CellView { get; }

		Action<ICellView> OnCellClickAction { set; }

		#endregion

		#region Methods

		void Create();

		void OnCellClick();

		void Release();

		void SetCellModel(ICellModel cellModel);

		#endregion
	}
}
