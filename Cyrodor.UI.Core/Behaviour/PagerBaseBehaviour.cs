using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Cyrodor.UI.Core.Component;
using Stingray.Utils.API;

namespace Cyrodor.UI.Core.Behaviour
{
	public abstract class PagerBaseBehaviour : IBehaviour
	{
		private StingrayPage currentPage;
		private bool viewResumed;

		protected PagerBaseBehaviour(IMultiplePageable model, Func<IPageable, StingrayPage> subViewCreationFunction)
		{
			PageableModel = model;
			CreateSubView = subViewCreationFunction;
			// Sized from the model's current page count; Reload rebuilds the list.
			Pages = new List<StingrayPage>(PageableModel.Pages.Count);
			currentPage = null;
		}

		protected Func<IPageable, StingrayPage> CreateSubView { get; }

		protected IMultiplePageable PageableModel { get; }

		protected List<StingrayPage> Pages { get; }

		protected abstract void AddPage(StingrayPage page);

		protected abstract void CreateNativeView(StingrayPage page);

		protected IPagerHeaderView PagerHeaderView { get; set; }

		public virtual void Destroy()
		{
			// Unsubscribes what OnCreate subscribed; PagerHeaderView must still be set.
			PagerHeaderView.PageChanged -= OnPageChanged;
			viewResumed = false;
			ClearPages();
		}

		public virtual void OnPageChanged(object sender, PageChangedEventArgs pageChangedEventArgs)
		{
			ChangePage(pageChangedEventArgs.Page);
		}

		/// <summary>
		///     Called when parent view is paused
		/// </summary>
		public virtual void Pause()
		{
			viewResumed = false;
			if (currentPage != null)
			{
				currentPage.Pause();
			}
		}

		/// <summary>
		///     Reloads whole data and view elements
		/// </summary>
		public virtual void Reload()
		{
			ClearPages();

			IReadOnlyStingrayList<IPageable> pages = PageableModel.Pages;

			// An empty model clears the pages and skips SetCurrentPage, leaving the header data
			// unchanged.
			if (pages.Count > 0)
			{
				PagerHeaderView.SetData(PageableModel);

				for (var index = 0; index < pages.Count; index++)
				{
					IPageable pageable = pages[index];

					//Create sub-view and fill with data
					StingrayPage subView = CreateSubView(pageable);
					// The native view is created before the page's own CreateView, then the
					// subclass hook runs.
					CreateNativeView(subView);
					subView.CreateView();
					OnSubViewCreated(subView, index);

					Pages.Add(subView);
				}

				this.OnSubPagesCreated();

				//Show first
				SetCurrentPage(0);
			}
		}

		/// <summary>
		///     Called when parent view is displayed
		/// </summary>
		public virtual void Resume()
		{
			viewResumed = true;

			if (currentPage != null)
			{
				currentPage.Resume();
			}
		}

		/// <summary>
		///     Sets current page
		/// </summary>
		/// <param name="index">Index of new page</param>
		public virtual void SetCurrentPage(int index)
		{
			// The header is moved to the page without animation, then animation is turned back on
			// for user swipes.
			PagerHeaderView.AnimatePageIndicator = false;
			PagerHeaderView.CurrentPage = index;
			PagerHeaderView.AnimatePageIndicator = true;

			ChangePage(index);
		}

		/// <summary>
		///     Update header on Activity resume
		/// </summary>
		/// <param name="header">The current header</param>
		public virtual void UpdateHeader(IStingrayHeader header)
		{
		}

        public void DoBinding(Binding bindingView)
        {
			// Any change to the model's page collection rebuilds every page.
			bindingView.BindCollection<IMultiplePageable>(d => d.Pages, Reload);
		}

        public void OnCreate()
        {
			PagerHeaderView.PageChanged += OnPageChanged;
		}

		protected virtual void ClearPages()
		{
			// The shown page is paused and removed before it is destroyed, and no page is shown
			// until the next ChangePage.
			if (currentPage != null)
			{
				currentPage.Pause();
				RemovePage(currentPage);
				currentPage = null;
			}

			foreach (var item in Pages)
			{
				item.Destroy();
			}
			Pages.Clear();
		}

		protected void ChangePage(int index)
		{
			if (currentPage != null)
			{
				// The outgoing page is paused before removal, and the new page is resumed only
				// while the parent is resumed.
				currentPage.Pause();
			}

			RemovePage(currentPage);
			// Index is not range-checked.
			currentPage = Pages[index];

			if (currentPage != null)
			{
				AddPage(currentPage);
				if (viewResumed)
				{
					currentPage.Resume();
				}
			}
		}

		protected abstract void OnSubPagesCreated();

		protected abstract void OnSubViewCreated(StingrayPage view, int index);

		protected abstract void RemovePage(StingrayPage page);
	}
}
