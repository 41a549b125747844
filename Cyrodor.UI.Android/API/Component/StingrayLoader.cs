/*
 * A ProgressBar exposed through IStingrayVisibility that always measures itself square, using its
 * measured width for both sides.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Cyrodor.UI.Android.API.Utils;
using Cyrodor.UI.Core.Component;
using System;
using Object = Java.Lang.Object;
using ProgressBar = Android.Widget.ProgressBar;

namespace Cyrodor.UI.Android.API.Component
{
    public class StingrayLoader : ProgressBar, IStingrayVisibility
    {
        public StingrayLoader(Context context) : base(context)
        {
        }

        public StingrayLoader(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public StingrayLoader(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        protected StingrayLoader(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Visibility VisibilityState
        {
            get => AndroidVisibility.GetViewVisibility(this);
            set => AndroidVisibility.ApplyVisibilityToView(value, this);
        }

        /// <summary>
        /// The base measure runs first so that MeasuredWidth is known. The height is then replaced
        /// by that width, so a base result of 48 by 100 becomes 48 by 48.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            this.SetMeasuredDimension(MeasuredWidth, MeasuredWidth);
        }
    }
}
