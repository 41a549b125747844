using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace ZenroVik.Android.Views
{
    /// <summary>
    /// A main menu image (clouds, vegetation) that moves vertically at its own pace while the menu
    /// scrolls: its Y goes linearly from the first to the second value of its parallax data as
    /// the scroll goes from 0 to maxScroll.
    /// </summary>
    public class ImageParallaxView : ImageView
    {
        private ParallaxRange parallax;

        public ImageParallaxView(Context context) : base(context)
        {
        }

        public ImageParallaxView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ImageParallaxView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        /// <summary>
        /// fromTo holds the Y at scroll 0 and the Y at maxScroll, in the parent's coordinates.
        /// </summary>
        public void SetParallax(int maxScroll, List<int> fromTo)
        {
            parallax = new ParallaxRange(maxScroll, fromTo);
        }

        public void MoveParallaxToPosition(int scrollY)
        {
            // Before SetParallax the view stays where the layout put it.
            if (parallax == null)
            {
                return;
            }

            SetY(parallax.ValueAt(scrollY));
        }
    }
}
