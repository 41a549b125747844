using Android.Support.V4.App;
using Android.Views;
using Cyrodor.UI.Core.Component;

namespace Cyrodor.UI.Android.API.Component
{
    /// <summary>
    /// View controller backed by an Android view.
    /// </summary>
    public interface ICyrodorAndroidViewController : IStingrayViewController
    {
        /// <summary>
        /// The Android view displayed by the controller.
        /// </summary>
        /// <value>The display object.</value>
        View DisplayObject { get; }

        /// <summary>
        /// Creates the Android view displayed by the controller.
        /// </summary>
        /// <param name="activity">Activity hosting the view.</param>
        void CreateDisplayObject(FragmentActivity activity);
    }
}
