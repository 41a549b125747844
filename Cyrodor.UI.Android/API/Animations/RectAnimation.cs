/*
 * Animates an IRectAnimation target's rectangle from whatever AnimationRect holds at construction
 * to a given rectangle, moving each edge linearly by the interpolated fraction. The constructor
 * stores the start and the per-edge deltas, and every frame writes a fresh Rect back to the
 * target.
 */
using Android.Graphics;
using Android.Views.Animations;

namespace Cyrodor.UI.Android.API.Animations
{
    public class RectAnimation : Animation
    {
        private readonly Rect deltaRect;

        private readonly Rect startRect;

        private readonly IRectAnimation view;

        public RectAnimation(IRectAnimation target, Rect to)
        {
            view = target;
            startRect = view.AnimationRect;
            deltaRect = new Rect
            {
                Left = to.Left - startRect.Left,
                Right = to.Right - startRect.Right,
                Top = to.Top - startRect.Top,
                Bottom = to.Bottom - startRect.Bottom
            };
        }

        public override bool WillChangeBounds()
        {
            return true;
        }

        protected override void ApplyTransformation(float interpolatedTime, Transformation t)
        {
            // Each edge is its start plus delta times the fraction, truncated toward zero: Left
            // going from 10 to 40 at 0.5 gives 10 + 15 = 25.
            view.AnimationRect = new Rect
            {
                Left = startRect.Left + (int)(deltaRect.Left * interpolatedTime),
                Right = startRect.Right + (int)(deltaRect.Right * interpolatedTime),
                Top = startRect.Top + (int)(deltaRect.Top * interpolatedTime),
                Bottom = startRect.Bottom + (int)(deltaRect.Bottom * interpolatedTime)
            };
        }
    }
}
