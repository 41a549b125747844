/*
 * Shows one selector view per item of a multi-selectable model and lets the user expand a page
 * built for the tapped item. Each change to the model's Views collection rebuilds everything on
 * the UI thread: old pages are destroyed, then for each item a selector view is created, filled
 * and placed, and a page is created and stored in SelectorPageList at the same index. A tap
 * toggles: when collapsed it resumes and expands the tapped page; when expanded it pauses the
 * current page and animates the selectors back in. Subclasses supply the native layout and
 * animations.
 */
using System;
using System.Collections.Generic;
using Cyrodor.UI.Core.Component;
using Stingray.Utils.API;
using MeldaVex.API.Cache;

namespace Cyrodor.UI.Core.Behaviour
{
	public abstract class ViewSelectorBaseBehaviour : IBehaviour
	{
		protected const float ANIMATION_DURATION = 0.3f;

		protected Func<IStingrayViewSelector> CreateSelectorView { get; }

		protected Func<ISelectable, StingrayPage> CreateSubView { get; }

		protected IMultipleSelectable SelectableModel { get; private set; }

		protected StingrayPage SelectedPage { get; set; }

		protected List<StingrayPage> SelectorPageList { get; set; } = new List<StingrayPage>();

		protected List<IStingrayViewSelector> ViewSelectorList { get; set; } = new List<IStingrayViewSelector>();

		public ICyrodorCache BackgroundImageCache { get; set; }

		public object SelectorViewsContainer { get; set; }

		/// <summary>
		/// True while a page is expanded; Resume recomputes it from SelectedPage.
		/// </summary>
		private bool expanded = false;

		protected ViewSelectorBaseBehaviour(IMultipleSelectable model, Func<IStingrayViewSelector> selectorViewCreationFunction, Func<ISelectable, StingrayPage> subViewCreationFunction)
		{
			SelectableModel = model;
			CreateSelectorView = selectorViewCreationFunction;
			CreateSubView = subViewCreationFunction;
		}

		public void Destroy()
		{
			ClearSelectorViews();
			SelectableModel = null;
		}

		public void DoBinding(Binding bindingView)
		{
			bindingView.BindCollection<IMultipleSelectable>(d => d.Views, LoadViews);
		}

		public void OnCreate()
		{
			// empty
		}

		public void Pause()
		{
			SelectedPage?.Pause();
		}

		public void Resume()
		{
			SelectedPage?.Resume();

			// A page still selected stays expanded across a pause and resume.
			expanded = SelectedPage != null;
		}

		public void UpdateHeader(IStingrayHeader header)
		{
			// empty
		}

		protected abstract void AddSelectorViewToContainer(IStingrayViewSelector selectorView, int index);

		protected abstract void AnimateSelectorViewsIn();

		protected virtual void ClearSelectorViews()
		{
			// Pages are destroyed, while selector views are only dropped from the list.
			foreach (StingrayPage page in SelectorPageList)
			{
				page.Destroy();
			}
			SelectorPageList.Clear();
			ViewSelectorList.Clear();
		}

		protected abstract void ExpandSelectedPage(int pageIndex);

		protected abstract void RemoveSelectedPageFromContainer();

		protected virtual void RepositionContent()
		{
			// empty
		}

		protected virtual void SetSelectedPageFrame()
		{
			// empty
		}

		/// <summary>
		/// Casts the model to ViewModel to reach its UI thread; a model of another type throws
		/// InvalidCastException.
		/// </summary>
		private void LoadViews()
		{
			((ViewModel)SelectableModel).Threads.Ui.Call(() => 
			{
				ClearSelectorViews();
				if (SelectableModel.Views.Count > 0)
				{
					for (int i = 0; i < SelectableModel.Views.Count; i++)
					{
						ISelectable selectable = SelectableModel.Views[i];
						IStingrayViewSelector view = CreateSelectorView();
						// A copy of i for the closure, because a for-loop variable is shared;
						// without it every click handler would see the final count.
						int currentPosition = i;
						view.SetData(selectable.Title, selectable.ImageUri, BackgroundImageCache, () => OnSelectorViewClick(currentPosition), selectable.ModelId);
						AddSelectorViewToContainer(view, i);
						ViewSelectorList.Add(view);
						// Pages are built up front in the same order, so a selector's index also
						// indexes SelectorPageList: tapping the third selector, index 2, opens the
						// page for Views[2].
						StingrayPage page = CreateSubView(selectable);
						page.CreateView();
						SelectorPageList.Add(page);
					}

					// Only reached when at least one view was added.
					RepositionContent();
				}
			});
		}

		private void OnSelectorViewClick(int selectorIndex)
		{
			// Any tap while expanded collapses, even on another selector; a second tap is needed
			// to open that one.
			if (expanded)
			{
				RemoveSelectedPageFromContainer();
				SelectedPage.Pause();
				SelectedPage = null;
				AnimateSelectorViewsIn();
				expanded = false;
			}
			else
			{
				SelectedPage = SelectorPageList[selectorIndex];
				SetSelectedPageFrame();
				SelectedPage.Resume();
				ExpandSelectedPage(selectorIndex);
				expanded = true;
			}
		}
	}
}
