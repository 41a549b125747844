using Android.Views;
using Android.Widget;
using Cyrodor.UI.Android.API.Component;
using Cyrodor.UI.Core;
using Stingray.Utils.API;

namespace Cyrodor.UI.Android.API.List
{
    /// <summary>
    /// Adapter over a list of cell models. Setting ItemList tells the registered observers, so a
    /// list view bound to it rebuilds its rows.
    /// </summary>
    public class StingrayListAdapter : BaseAdapter
    {
        private IReadOnlyStingrayList<ICellModel> itemList;

        /// <summary>
        /// A null list shows no rows.
        /// </summary>
        public IReadOnlyStingrayList<ICellModel> ItemList
        {
            get { return itemList; }
            set
            {
                itemList = value;
                NotifyDataSetChanged();
            }
        }

        public override int Count
        {
            get { return itemList?.Count ?? 0; }
        }

        /// <summary>
        /// A new row is built for each call, showing the model's PropertyName and PropertyValue
        /// side by side; the convert view is not reused. A row is enabled like its model.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var cellModel = itemList[position];
            var view = CreateCellView(parent, cellModel);
            view.Enabled = cellModel.IsEnabled;
            return view;
        }

        /// <summary>
        /// Runs the primary action of the clicked row's model with the row view as sender. A
        /// disabled row, or one without an action, does nothing.
        /// </summary>
        public void OnClick(View view, int position)
        {
            var cellModel = itemList[position];

            if (cellModel.IsEnabled && cellModel.IsActionSet())
            {
                cellModel.PrimaryAction(view);
            }
        }

        private static View CreateCellView(ViewGroup parent, ICellModel cellModel)
        {
            var context = parent.Context;
            var row = new LinearLayout(context) { Orientation = Orientation.Horizontal };
            row.AddView(new StingrayTextView(context) { Text = cellModel.PropertyName },
                new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1f));
            row.AddView(new StingrayTextView(context) { Text = cellModel.PropertyValue },
                new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent));
            return row;
        }
    }
}
