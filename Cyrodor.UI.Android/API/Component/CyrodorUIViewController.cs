using Android.Support.V4.App;
using Android.Views;
using Android.Widget;

namespace Cyrodor.UI.Android.API.Component
{
    /// <summary>
    /// Builds the native containers that pages draw into.
    /// </summary>
    public static class CyrodorUIViewController
    {
        /// <summary>
        /// Creates an empty layout that fills its parent and is labelled with the page id in its
        /// ContentDescription, so a page's view can be found by its id.
        /// </summary>
        /// <returns>The page container, set as the page's NativeObject by the caller.</returns>
        /// <param name="activity">Activity the view belongs to.</param>
        /// <param name="pageId">Page identifier.</param>
        public static ViewGroup CreatePageLabelLayout(FragmentActivity activity, string pageId)
        {
            return new FrameLayout(activity)
            {
                LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent),
                ContentDescription = pageId
            };
        }
    }
}
