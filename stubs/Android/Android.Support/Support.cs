// Stand-in for the Android platform (not Mono.Android): the Android.Support library types the code uses.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Support.V4.App
{
    public class FragmentActivity : Android.App.Activity
    {
    }
}

namespace Android.Support.V4.Media
{
    public class MediaMetadataCompat : Java.Lang.Object
    {
    }
}

namespace Android.Support.V4.Media.Session
{
    public class MediaSessionCompat : Java.Lang.Object
    {
        public MediaSessionCompat(Context context, string tag)
        {
        }

        public abstract class Callback : Java.Lang.Object
        {
            public virtual bool OnMediaButtonEvent(Intent mediaButtonIntent)
            {
                // Always false here; the support library's callback turns media key presses into
                // its play, pause, skip and stop callbacks and reports them handled.
                return false;
            }
        }
    }
}

namespace Android.Support.V4.Content.Res
{
    public static class ResourcesCompat
    {
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : V4.App.FragmentActivity
    {
    }
}

namespace Android.Support.V7.View
{
    public class ContextThemeWrapper : Context
    {
        public ContextThemeWrapper(Context @base, int themeResId)
        {
        }
    }
}

namespace Android.Support.V7.Widget
{
    public class SwitchCompat : Android.Widget.CompoundButton
    {
        public SwitchCompat(Context context) : base(context)
        {
        }

        public SwitchCompat(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public SwitchCompat(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }
    }
}
