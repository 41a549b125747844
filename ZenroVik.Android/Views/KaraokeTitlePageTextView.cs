using Android.Content;
using Android.Util;
using Android.Widget;

namespace ZenroVik.Android.Views
{
    /// <summary>
    /// A text of the song's title page (title, artist, year, duration, key), placed by the
    /// title page's layout.
    /// </summary>
    public class KaraokeTitlePageTextView : TextView
    {
        public KaraokeTitlePageTextView(Context context) : base(context)
        {
        }

        public KaraokeTitlePageTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public KaraokeTitlePageTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }
    }
}
