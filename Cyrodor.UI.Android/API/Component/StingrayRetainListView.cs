/*
 * Shows a list as a scrolling column that builds one view per adapter item and keeps them all
 * instead of recycling rows. A private data-set observer rebuilds every row each time the adapter
 * reports a change or invalidation. It wires clicks back to StingrayListAdapter and adds a
 * separator after each row when DividerHeight is nonzero. After a rebuild, each registered scale
 * listener gets the current scale. Row views are tracked so they can be disposed when cleared or
 * when the list is disposed.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Object = Java.Lang.Object;
using Stingray.Utils.API;
using Cyrodor.UI.Android.API.List;
using Cyrodor.UI.Core;
using Cyrodor.UI.Core.Component;
using System;

namespace Cyrodor.UI.Android.API.Component
{
    public class StingrayRetainListView : StingrayScalingScrollView, IListView, IStingrayScalingList
    {
        private IListAdapter adapter;
        private RetainDataSetObserver dataObserver;
        /// <summary>
        /// Vertical column that holds rows and separators. It is the only view the constructors
        /// add.
        /// </summary>
        private LinearLayout rowContainer;

        public StingrayRetainListView(Context context) : base(context)
        {
            CreateRowContainer();
        }

        public StingrayRetainListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            CreateRowContainer();
        }

        public StingrayRetainListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context,
            attrs, defStyleAttr)
        {
            CreateRowContainer();
        }

        public StingrayRetainListView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(
            context, attrs, defStyleAttr, defStyleRes)
        {
            CreateRowContainer();
        }

        public IListAdapter Adapter
        {
            get { return adapter; }
            // Each assignment registers a new observer, once the earlier one is unregistered from
            // the earlier adapter and released. A null value throws.
            set
            {
                adapter?.UnregisterDataSetObserver(dataObserver);
                dataObserver?.Dispose();
                adapter = value;
                dataObserver = new RetainDataSetObserver(this, adapter);
                adapter.RegisterDataSetObserver(dataObserver);
            }
        }

        /// <summary>
        /// Rows are tracked in viewList for disposal. Separators are not, so RemoveAllItems removes
        /// them from the container without disposing them.
        /// </summary>
        public void AddItem(View item)
        {
            rowContainer.AddView(item);
            viewList.Add(item);
        }

        public void AddSeparator()
        {
            var separatorView = new View(Context);
            separatorView.SetBackgroundColor(Color.Rgb(220, 220, 220));
            // The height is DividerHeight in dp, converted to pixels and truncated. For example, 1
            // dp at density 1.5 gives 1.5, then 1 px.
            var layoutParams = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent,
                (int) TypedValue.ApplyDimension(ComplexUnitType.Dip, DividerHeight, Context.Resources.DisplayMetrics));
            separatorView.LayoutParameters = layoutParams;

            rowContainer.AddView(separatorView);
        }

        /// <summary>
        /// Measured in dp. The default of 0 turns separators off.
        /// </summary>
        public int DividerHeight { get; set; }

        public void RemoveAllItems()
        {
            rowContainer.RemoveAllViews();

            foreach (var view in viewList)
            {
                view.Dispose();
            }

            viewList.Clear();
        }

        /// <summary>
        /// Throws InvalidCastException unless the adapter is a StingrayListAdapter, and
        /// NullReferenceException before any adapter is set.
        /// </summary>
        public void UpdateData(IReadOnlyStingrayList<ICellModel> value)
        {
            ((StingrayListAdapter)adapter).ItemList = value;
        }

        public void AddScaleUpdateListener(IOnScaleAnimationUpdateListener listener)
        {
            // Skips a listener that is already registered.
            if (!ScaleUpdateListeners.Contains(listener))
            {
                ScaleUpdateListeners.Add(listener);
            }
        }

        private void CreateRowContainer()
        {
            rowContainer = new LinearLayout(Context) {Orientation = Orientation.Vertical};
            var layoutParams = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            // Lets rows draw beyond the column's bounds.
            rowContainer.SetClipChildren(false);
            AddView(rowContainer, layoutParams);
        }

        private readonly List<View> viewList = new List<View>();


        /// <summary>
        /// The observer and the adapter are released only when an adapter was set.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                RemoveAllItems();
                // The observer goes before the adapter, since disposing it unregisters it from
                // that adapter.
                dataObserver?.Dispose();
                rowContainer.Dispose();
                adapter?.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Keeps both the list and the adapter it was registered on, so disposal can unregister
        /// from that same adapter and drop both references.
        /// </summary>
        private class RetainDataSetObserver : DataSetObserver
        {
            private IListAdapter adapter;
            private StingrayRetainListView listView;

            public RetainDataSetObserver(StingrayRetainListView
                listView, IListAdapter listAdapter)
            {
                this.listView = listView;
                adapter = listAdapter;
            }

            public override void OnChanged()
            {
                base.OnChanged();
                ReloadData();
            }

            public override void OnInvalidated()
            {
                base.OnInvalidated();
                ReloadData();
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    adapter?.UnregisterDataSetObserver(this);
                    adapter = null;
                    listView = null;
                }

                base.Dispose(disposing);
            }

            /// <summary>
            /// Rebuilds from scratch. All rows are removed and disposed, then a view is made for
            /// each item with no convertView, so no view is reused.
            /// </summary>
            private void ReloadData()
            {
                listView.RemoveAllItems();

                if (adapter.Count == 0)
                {
                    return;
                }

                for (var i = 0; i < adapter.Count; i++)
                {
                    //Must be reassigned so proper reference is captured on click delegate below. 

                    var currentIndex = i;
                    var view = adapter.GetView(currentIndex, null, listView);

                    if (adapter is StingrayListAdapter customAdapter)
                    {
                        view.Click += (sender, args) => { customAdapter.OnClick(view, currentIndex); };
                    }

                    listView.AddItem(view);

                    // A separator follows every row, including the last.
                    if (listView.DividerHeight != 0)
                    {
                        listView.AddSeparator();
                    }
                }

                // Freshly built rows get the list's current scale.
                foreach (var onScaleAnimationUpdateListener in listView.ScaleUpdateListeners)
                {
                    onScaleAnimationUpdateListener.ApplyScalingFactor(listView.CurrentScale);
                }
            }
        }
    }
}
