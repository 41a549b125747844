using Android.Views;
using Cyrodor.UI.Core.Toast;

namespace Cyrodor.UI.Android.API.Toasts
{
    /// <summary>
    /// A toast backed by an Android view. The text goes in the view with the message id.
    /// </summary>
    public interface IAndroidToast : IToast
    {
        /// <summary>
        /// The standard toast layout to use.
        /// </summary>
        /// <value>
        /// The layout, where the text is stored in a TextView with
        /// @android:id/message.
        /// </value>
        View View { get; set; }
    }
}
