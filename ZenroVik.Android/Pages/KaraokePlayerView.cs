/*
 * Relative layout that passes each touch to the Dispatch callback together with the result of
 * normal child dispatch; with no callback, touches are reported unhandled.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace ZenroVik.Android.Pages
{
	public class KaraokePlayerView : RelativeLayout
	{
		public Func<MotionEvent, bool, bool> Dispatch { get; set; }

		public KaraokePlayerView(Context context)
			: base(context)
		{
		}

		public KaraokePlayerView(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		public KaraokePlayerView(Context context, IAttributeSet attrs, int defStyleAttr)
			: base(context, attrs, defStyleAttr)
		{
		}

		public override bool DispatchTouchEvent(MotionEvent e)
		{
			// Because of short-circuiting, child dispatch runs only when a callback is set.
			return Dispatch != null && Dispatch(e, base.DispatchTouchEvent(e));
		}
	}
}
