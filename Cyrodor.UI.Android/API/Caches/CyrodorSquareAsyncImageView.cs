/*
 * Keeps an async image view square: it is measured as usual, then its measured height is forced to
 * match its measured width.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Cyrodor.UI.Android.API.Caches
{
	/// <summary>
	/// A Cyrodor ImageView that is always square (width == height)
	/// </summary>
	public class CyrodorSquareAsyncImageView : CyrodorAsyncImageView
	{
		public CyrodorSquareAsyncImageView (Context context) : base (context)
		{	
		}

		public CyrodorSquareAsyncImageView (Context context, IAttributeSet attrs) : base (context, attrs)
		{
		}

		public CyrodorSquareAsyncImageView (Context context, IAttributeSet attrs, int defStyle)
			: base (context, attrs, defStyle)
		{
		}

		/// <summary>
		/// The runtime calls this constructor to wrap an existing Java object, such as one built
		/// from inflated layout XML.
		/// </summary>
		protected CyrodorSquareAsyncImageView (
			IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			base.OnMeasure (widthMeasureSpec, heightMeasureSpec);
			// The height follows the width, so a parent that offers 300 wide by 500 tall gets 300
			// by 300. The height spec no longer sets the final height.
			SetMeasuredDimension (MeasuredWidth, MeasuredWidth);
		}
	}
}
