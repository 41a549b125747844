using Android.Support.V4.App;
using Android.Views;
using Cyrodor.UI.Android.API.Service;
using Cyrodor.UI.Core.Component;

namespace Cyrodor.UI.Android.API.Component
{
    /// <summary>
    /// Hosts one page in its own container view and passes the navigation lifecycle on to it:
    /// each page is resumed, paused and destroyed at most once per change of state.
    /// </summary>
    public class StingrayUIViewController : ICyrodorAndroidViewController
    {
        private View displayObject;

        /// <summary>
        /// The page container, null until CreateViewController has run.
        /// </summary>
        public virtual View DisplayObject => displayObject;

        public int Id { get; set; }

        /// <summary>
        /// True while the page is resumed and its view is shown in a parent.
        /// </summary>
        public bool IsCurrentlyVisible =>
            State == ControllerState.Resumed && DisplayObject?.Parent != null && DisplayObject.Visibility == ViewStates.Visible;

        public IStingrayPage Page { get; private set; }

        /// <summary>
        /// A new controller starts Paused: the page view exists but has not been resumed.
        /// </summary>
        public ControllerState State { get; private set; } = ControllerState.Paused;

        /// <summary>
        /// Page must be set first. The container becomes the page's NativeObject, which the page
        /// fills in CreateView.
        /// </summary>
        public void CreateDisplayObject(FragmentActivity activity)
        {
            displayObject = CyrodorUIViewController.CreatePageLabelLayout(activity, Page.PageID);
            Page.NativeObject = displayObject;
        }

        /// <summary>
        /// The view is built at once on the current activity, so the controller can be pushed
        /// right after this call.
        /// </summary>
        public virtual void CreateViewController(IStingrayPage page, IStingrayHeader stingrayHeader)
        {
            Page = page;
            CreateDisplayObject(ActivityService.Service.Activity);
            Page.CreateView();

            if (stingrayHeader != null)
            {
                Page.UpdateHeader(stingrayHeader);
            }
        }

        /// <summary>
        /// A resumed page is paused before it is destroyed; a second call does nothing.
        /// </summary>
        public void Destroy()
        {
            if (State == ControllerState.Destroyed)
            {
                return;
            }

            Pause();
            Page.Destroy();
            State = ControllerState.Destroyed;
            OnDestroy();
        }

        /// <summary>
        /// A hidden page does not run, so it is paused; its view stays attached for a later
        /// show.
        /// </summary>
        public void Hide()
        {
            Pause();
            DisplayObject.Visibility = ViewStates.Gone;
        }

        public void Pause()
        {
            if (State == ControllerState.Resumed)
            {
                Page.Pause();
                State = ControllerState.Paused;
            }
        }

        /// <summary>
        /// Only a paused page is resumed; a destroyed one stays destroyed.
        /// </summary>
        public void Resume()
        {
            if (State == ControllerState.Paused)
            {
                Page.Resume();
                State = ControllerState.Resumed;
            }
        }

        /// <summary>
        /// Detaches the page container from its parent once the page is destroyed.
        /// </summary>
        protected virtual void OnDestroy()
        {
            (displayObject?.Parent as ViewGroup)?.RemoveView(displayObject);
        }
    }
}
