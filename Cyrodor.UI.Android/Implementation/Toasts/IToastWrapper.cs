using Android.Content;
using Android.Views;
using Android.Widget;

namespace Cyrodor.UI.Android.Implementation.Toasts
{
    /// <summary>
    /// Android Toast wrapper interface.
    /// </summary>
    internal interface IToastWrapper
    {
        /// <summary>
        /// The underlying Android Toast element.
        /// </summary>
        /// <value>The toast.</value>
        Toast Toast { get; set; }

        /// <summary>
        /// The view.
        /// </summary>
        /// <value>The view.</value>
        View View { get; set; }

        /// <summary>
        /// Gets or sets the toast duration
        /// </summary>
        /// <value>The duration.</value>
        ToastLength Duration { get; set; }

        /// <summary>
        /// Cancels the toast.
        /// </summary>
        void Cancel();

        /// <summary>
        /// Set the location at which the notification should appear on the screen.
        /// </summary>
        /// <param name="gravity">The android gravity <see cref="GravityFlags"/>.</param>
        /// <param name="xOffset">The X offset.</param>
        /// <param name="yOffset">The Y offset.</param>
        void SetGravity(GravityFlags gravity, int xOffset, int yOffset);

        /// <summary>
        /// Show the view or text notification for a period of time.
        /// </summary>
        void Show();
    }
}
