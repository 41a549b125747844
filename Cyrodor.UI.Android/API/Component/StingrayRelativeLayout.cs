/*
 * Wraps an Android RelativeLayout as a cross-platform UI element. The element id is stored in the
 * view's content description, and AndroidVisibility converts the visibility state to and from the
 * Android view state. The constructors pass straight to the base layout.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Object = Java.Lang.Object;
using Cyrodor.UI.Android.API.Utils;
using Cyrodor.UI.Core;
using Cyrodor.UI.Core.Component;

namespace Cyrodor.UI.Android.API.Component
{
    public class StingrayRelativeLayout : RelativeLayout,IStingrayUIElement
    {
        /// <summary>
        /// Used when a managed peer is made for an existing Java object.
        /// </summary>
        public StingrayRelativeLayout(IntPtr javaReference,global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference,transfer)
        {
            
        }

        public StingrayRelativeLayout(Context context) : base(context)
        {
        }

        public StingrayRelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public StingrayRelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public StingrayRelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        /// <summary>
        /// Reuses ContentDescription, so setting an id also changes what accessibility services
        /// read for this view.
        /// </summary>
        public string ElementId
        {
            get
            {
                return ContentDescription;
            }
            set
            {
                ContentDescription = value;
            }
        }

        public Cyrodor.UI.Core.Component.Visibility VisibilityState
        {
            get
            {
                return AndroidVisibility.GetViewVisibility(this);
            }
            set
            {
                AndroidVisibility.ApplyVisibilityToView(value,this);
            }
        }
    }
}
