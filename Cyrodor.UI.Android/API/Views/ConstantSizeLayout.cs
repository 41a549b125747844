/*
 * A ScrollView that touch cannot scroll and that resizes itself to the full screen in pixels
 * whenever it is attached or the configuration changes, so its content keeps a fixed size.
 */
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cyrodor.UI.Android.API.Utils;
using Object = Java.Lang.Object;

namespace Cyrodor.UI.Android.API.Views
{
    // There is no method to intercept the initial keyboard event other than
    // overriding the scroll view
    public class ConstantSizeLayout : ScrollView
    {
        public ConstantSizeLayout(Context context) : base(context)
        {
            Initialize();
        }

        public ConstantSizeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public ConstantSizeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize();
        }

        public ConstantSizeLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize();
        }

        /// <summary>
        /// Returning false lets touch events pass down to the children instead of being taken for
        /// scrolling.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return false;
        }

        // Don't allow touching to scroll
        public override bool OnTouchEvent(MotionEvent e)
        {
            return false;
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            SizeToScreen();
        }

        protected override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            SizeToScreen();
        }

        private void Initialize()
        {
            FillViewport = true;
            // Disabling the view and hiding both scroll bars leaves no visible sign of scrolling;
            // FillViewport stretches the child to at least the viewport size.
            Enabled = false;
            VerticalScrollBarEnabled = false;
            HorizontalScrollBarEnabled = false;
        }

        private void SizeToScreen()
        {
            // The configuration gives the screen size in dp, and it is converted to pixels because
            // layout parameters are in pixels; after a rotation the new configuration carries the
            // new width and height.
            LayoutParameters.Width = (int)AndroidUtils.ConvertDpToPixels(Context.Resources, Resources.Configuration.ScreenWidthDp);
            LayoutParameters.Height = (int)AndroidUtils.ConvertDpToPixels(Context.Resources, Resources.Configuration.ScreenHeightDp);
        }
    }
}
