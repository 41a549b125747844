/*
 * Frame layout that leaves every touch decision to the Dispatch callback and reports its right and
 * bottom edges after each layout. Layout is skipped entirely while the last configuration change
 * was to a non-landscape orientation.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace ZenroVik.Android.Pages
{
	public class MainMenuView : FrameLayout
	{
		public Func<MotionEvent, bool> Dispatch { get; set; }

		public MainMenuView(Context context) : base(context)
		{
		}

		public MainMenuView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public MainMenuView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		public MainMenuView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
		{
		}

		public override bool DispatchTouchEvent(MotionEvent e)
		{
			// The base dispatch is never called, so children see touches only if the callback
			// forwards them.
			return Dispatch != null && Dispatch(e);
		}

		public Action<Point> OnLayoutChange { get; set; }

		protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
		{
			if (!ignoreLayout)
			{
				base.OnLayout(changed, left, top, right, bottom);
				// For example, a view laid out at 0,0 to 1920,1080 reports Point(1920, 1080).
				OnLayoutChange?.Invoke(new Point(right, bottom));
			}
		}

		protected override void OnConfigurationChanged(Configuration newConfig)
		{
			base.OnConfigurationChanged(newConfig);
			// Any non-landscape orientation suspends both child layout and the callback until a
			// later landscape change.
			ignoreLayout = newConfig.Orientation != global::Android.Content.Res.Orientation.Landscape;
		}

		/// <summary>
		/// False until the first configuration change, so layout runs normally at start.
		/// </summary>
		private bool ignoreLayout;
	}
}
