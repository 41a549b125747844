using Android.Graphics;
using Android.Views;
using Cyrodor.UI.Android.API.Animations;

namespace Cyrodor.UI.Android.API.Views.Pager
{
    /// <summary>
    /// Indicator whose rectangle can be animated with RectAnimation. ComputeComponentPosition gives
    /// the new position for a new frame size.
    /// </summary>
    public interface IPageIndicator : IRectAnimation
    {
        /// <summary>
        /// The indicator view.<see cref="View"/>
        /// </summary>
        /// <value>The indicator view.</value>
        View View { get; }

        /// <summary>
        /// Compute the new position of the indicator in function of the new frame size.
        /// Used to adjust the indicator position when frame change orientation for instance.
        /// </summary>
        /// <returns>The new position of the indicator.</returns>
        /// <param name="frame">New Android frame size.</param>
        Rect ComputeComponentPosition(Rect frame);

        /// <summary>
        /// Dispose the underlying <see cref="View"/> of the indicator and clean listeners.
        /// </summary>
        void Dispose();
    }
}
