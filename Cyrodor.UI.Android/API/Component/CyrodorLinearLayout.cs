/*
 * Gives a LinearLayout the VisibilityState property that IStingrayVisibility requires. The
 * property reads and writes the view's visibility through the AndroidVisibility helpers, and every
 * constructor only passes its arguments to the matching base constructor.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Cyrodor.UI.Android.API.Utils;
using Cyrodor.UI.Core.Component;

namespace Cyrodor.UI.Android.API.Component
{
	public class CyrodorLinearLayout : LinearLayout, IStingrayVisibility
	{
		/// <summary>
		/// No value is stored here. Each get and set passes this view to the helper, so the value
		/// always follows the view's current state.
		/// </summary>
		public Visibility VisibilityState
		{
			get =>AndroidVisibility.GetViewVisibility(this);
			set => AndroidVisibility.ApplyVisibilityToView(value, this);
		}

		/// <summary>
		/// The runtime uses this constructor to wrap an existing Java peer.
		/// </summary>
		public CyrodorLinearLayout (IntPtr javaReference, JniHandleOwnership transfer) 
			: base (javaReference, transfer) { }

		public CyrodorLinearLayout (Context context) : base (context) { }

		public CyrodorLinearLayout (Context context, IAttributeSet attrs)
			: base (context, attrs) { }

		public CyrodorLinearLayout (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs, defStyleAttr) { }
		
		/// <summary>
		/// The four-argument LinearLayout base constructor exists only from Android API level 21.
		/// </summary>
		public CyrodorLinearLayout (Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
			: base (context, attrs, defStyleAttr, defStyleRes) { }
	}
}
