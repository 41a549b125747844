/*
 * Binds a model's ItemList collection to a list view. Each collection change pushes the new items
 * into ListView, then passes the old and new lists to UpdateListAction if one is set.
 */
using System;
using Cyrodor.UI.Core.Component;
using Stingray.Utils.API;

namespace Cyrodor.UI.Core.Behaviour.ListBehaviour
{
	public class ListBehaviour : IListBehaviour
	{
		public IStingrayList ListView { get; }

		public Action<IReadOnlyStingrayList<ICellModel>, IReadOnlyStingrayList<ICellModel>> UpdateListAction { get; set; }

		public virtual void Destroy()
		{
			UpdateListAction = null;
		}

		public void DoBinding(Binding bindingView)
		{
			bindingView.BindCollection<IListable<ICellModel>, IReadOnlyStingrayList<ICellModel>>(d => d.ItemList, UpdateList);
		}

		public ListBehaviour(IStingrayList aListView)
		{
			this.ListView = aListView;
		}

		public void OnCreate()
		{
			// empty
		}

		public void Pause()
		{
			// empty
		}

		public void Resume()
		{
			// empty
		}

		public void UpdateHeader(IStingrayHeader header)
		{
			// empty
		}

		protected virtual void UpdateList(IReadOnlyStingrayList<ICellModel> old, IReadOnlyStingrayList<ICellModel> value)
		{
			ListView.UpdateData(value);
			// Runs after the view holds the new data, so a handler sees the list already shown.
			// Destroy sets the action to null, after which only the view is refreshed.
			UpdateListAction?.Invoke(old, value);
		}
	}
}
