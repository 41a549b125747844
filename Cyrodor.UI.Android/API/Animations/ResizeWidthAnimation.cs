/*
 * Animates a SplitLayout's width between two values, writing CurrentWidth and requesting layout on
 * each frame whose computed width differs from the current one.
 */
using Android.Views.Animations;
using Cyrodor.UI.Android.API.Component;

namespace Cyrodor.UI.Android.API.Animations
{
    public class ResizeWidthAnimation : Animation
    {
        private readonly int startWidth;

        private readonly int delta;

        private readonly SplitLayout view;

        public ResizeWidthAnimation(SplitLayout targetView, int fromWidth, int toWidth)
        {
            view = targetView;
            startWidth = fromWidth;
            delta = toWidth - fromWidth;
        }

        public override bool WillChangeBounds()
        {
            return true;
        }

        protected override void ApplyTransformation(float interpolatedTime, Transformation t)
        {
            var width = startWidth + (int)(delta * interpolatedTime);
            if (width != view.CurrentWidth)
            {
                // Animating stays true until the fraction reaches 1; going from 800 to 300 at 0.4
                // gives 800 + (int)(-200) = 600.
                view.Animating = interpolatedTime < 1f;
                view.CurrentWidth = width;
                view.RequestLayout();
            }
        }
    }
}
