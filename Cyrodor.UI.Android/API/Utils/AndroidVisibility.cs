using Cyrodor.UI.Core.Component;

using Android.Views;

namespace Cyrodor.UI.Android.API.Utils
{
    /// <summary>
    /// Android visibility
    /// </summary>
    public class AndroidVisibility
    {
        /// <summary>
        /// Applies visibility to view.
        /// </summary>
        /// <param name="visibility">Visibility.</param>
        /// <param name="view">View.</param>
        public static void ApplyVisibilityToView(Visibility visibility, View view)
        {
            // Maps the core Visibility onto Android states: Invisible stays Invisible (keeps its
            // layout space) and Gone stays Gone (frees it). Any other value leaves the view
            // unchanged.
            switch (visibility)
            {
                case Visibility.Visible:
                    view.Visibility = ViewStates.Visible;
                    break;
                case Visibility.Invisible:
                    view.Visibility = ViewStates.Invisible;
                    break;
                case Visibility.Gone:
                    view.Visibility = ViewStates.Gone;
                    break;
            }
        }

        /// <summary>
        /// Gets the view visibility.
        /// </summary>
        /// <returns>The view visibility.</returns>
        /// <param name="view">View.</param>
        public static Visibility GetViewVisibility(View view)
        {
            Visibility visibility;

            //based on https://developer.android.com/reference/android/view/View.html#attr_android:visibility
            switch (view.Visibility)
            {
                case ViewStates.Visible:
                    visibility = Visibility.Visible;
                    break;
                case ViewStates.Invisible:
                    visibility = Visibility.Invisible;
                    break;
                case ViewStates.Gone:
                    visibility = Visibility.Gone;
                    break;
                // Unknown states fall back to Gone, so the result is always one of the three
                // values. This mapping is the inverse of ApplyVisibilityToView.
                default:
                    visibility = Visibility.Gone;
                    break;
            }

            return visibility;
        }
    }
}
