using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace ZenroVik.Android.Views
{
    /// <summary>
    /// The main menu's background layer. It does not move itself; it scrolls its content (the
    /// tall background image) from the first to the second offset of its parallax data as the
    /// menu scroll goes from 0 to maxScroll, so the background moves slower than the menu.
    /// </summary>
    public class BackgroundParallaxView : FrameLayout
    {
        private ParallaxRange parallax;

        public BackgroundParallaxView(Context context) : base(context)
        {
        }

        public BackgroundParallaxView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public BackgroundParallaxView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        /// <summary>
        /// fromTo holds the content offset at scroll 0 and the offset at maxScroll; for example
        /// 0 and the background height less the screen height, which shows the bottom of the
        /// background at the end of the scroll.
        /// </summary>
        public void SetParallax(int maxScroll, List<int> fromTo)
        {
            parallax = new ParallaxRange(maxScroll, fromTo);
        }

        public void MoveParallaxToPosition(int scrollY)
        {
            // Before SetParallax the content stays at the top.
            if (parallax == null)
            {
                return;
            }

            ScrollTo(0, (int)parallax.ValueAt(scrollY));
        }
    }
}
