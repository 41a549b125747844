using Android.Graphics;

namespace Cyrodor.UI.Android.API.Animations
{
    /// <summary>
    /// Element whose rectangle can be animated.
    /// </summary>
    public interface IRectAnimation
    {
        /// <summary>
        /// The rectangle used by the animation.
        /// </summary>
        /// <value>The animation rectangle.</value>
        Rect AnimationRect { get; set; }
    }
}
