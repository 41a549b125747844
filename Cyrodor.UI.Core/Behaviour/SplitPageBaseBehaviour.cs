/*
 * Shared logic for a two-pane page behaviour: a main page and a replaceable detail page, each
 * hosted in a native container that subclasses create, fill, hide, resize and animate. OnCreate
 * runs SetParameters and CreatePageContainer before it reads MainContainerObject and
 * DetailContainerObject, so the containers exist by then. SetDetailPage pauses and destroys the
 * old detail page, empties its container, attaches the new page and reveals the pane if it was
 * hidden.
 */
using Cyrodor.UI.Core.Component;
using Stingray.Utils.API;

namespace Cyrodor.UI.Core.Behaviour
{
	public abstract class SplitPageBaseBehaviour : IBehaviour
	{
		public const int DEFAULT_TRANSITION_DURATION_MS = 250;

		public const float SPLIT_RATIO = 0.42f;

		public virtual IStingrayPage DetailPage { get; set; }

		public IStingrayPage MainPage { get; set; }

		public int MainViewSize { get; set; }

		/// <summary>
		/// Starts at SPLIT_RATIO, 0.42.
		/// </summary>
		public double MainViewRatio { get; set; } = SPLIT_RATIO;

		public object NativeObject { get; set; }

		public SplitViewSizeOptions SizeOptions { get; set; }

		public int TransitionDuration { get; set; } = DEFAULT_TRANSITION_DURATION_MS;

		protected object DetailContainerObject { get; set; }

		protected object MainContainerObject { get; set; }

		public void Destroy()
		{
			DetailPage?.Destroy();
			// Cleared so a later Pause or Resume does nothing and SetDetailPage does not destroy
			// the same page twice.
			DetailPage = null;
		}

		public void DoBinding(Binding bindingView)
		{
			// empty
		}

		public void OnCreate()
		{
			SetParameters();

			CreatePageContainer();

			AddPageToContainer(MainContainerObject, MainPage);
			// AttachPage skips a null page or container, so OnCreate also works with no detail
			// page set.
			AttachPage(DetailContainerObject, DetailPage);

			if (DetailPage != null)
			{
				ResizeMainView();
			}
		}

		public void Pause()
		{
			DetailPage?.Pause();
		}

		public void Resume()
		{
			DetailPage?.Resume();
		}

		public void SetDetailPage(IStingrayPage detailPage, bool animated)
		{
			DetailPage?.Pause();
			DetailPage?.Destroy();

			// Before OnCreate the container is null: the new page is stored but not attached, and
			// OnCreate attaches it later.
			if (DetailContainerObject != null)
			{
				CleanPageContainer(DetailContainerObject);
			}

			DetailPage = detailPage;
			AttachPage(DetailContainerObject, DetailPage);

			if (DetailContainerObject != null)
			{
				// A visible pane only swaps its content; a hidden pane is first revealed, either
				// animated or by a direct resize.
				if (PageContainerHidden(DetailContainerObject))
				{
					if (animated)
					{
						AnimateDetailPage();
					}
					else
					{
						ResizeMainView();
					}
				}

				(MainPage as IStingrayDetailViewChangeDelegate)?.DetailViewChanged(DetailPage);
				// A null detailPage leaves the detail side empty, with nothing to resume.
				DetailPage?.Resume();
			}
		}

		public void UpdateHeader(IStingrayHeader header)
		{
			// empty
		}

		protected abstract void AddPageToContainer(object pageContainer, IStingrayPage page);

		protected abstract void AnimateDetailPage();

		protected abstract void CleanPageContainer(object pageContainer);

		protected abstract object CreateNativeView(object pageContainer, string pageId);

		protected abstract void CreatePageContainer();

		protected abstract bool PageContainerHidden(object pageContainer);

		protected abstract void ResizeMainView();

		protected abstract void SetParameters();

		protected void AttachPage(object pageContainer, IStingrayPage page)
		{
			if (pageContainer != null && page != null)
			{
				// NativeObject is assigned before CreateView runs, and the page is added to the
				// container only after its view exists.
				page.NativeObject = CreateNativeView(pageContainer, page.PageID);
				page.CreateView();

				AddPageToContainer(pageContainer, page);
			}
		}
	}
}
