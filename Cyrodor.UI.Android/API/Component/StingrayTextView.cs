/*
 * A TextView behind IStingrayText: a test id kept in ContentDescription, text exposed as
 * TextValue, and visibility mapped through AndroidVisibility.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Cyrodor.UI.Android.API.Utils;
using Cyrodor.UI.Core.Component;
using Cyrodor.UI.Core.Utils;
using System;
using Object = Java.Lang.Object;

namespace Cyrodor.UI.Android.API.Component
{
    public class StingrayTextView : global::Android.Widget.TextView, IStingrayText
    {
        public StingrayTextView(Context context) : base(context)
        {
        }

        public StingrayTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public StingrayTextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        protected StingrayTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// The setter writes ContentDescription only when DeviceUtils.EnableTestId is true.
        /// Otherwise it does nothing, and the getter returns whatever ContentDescription already
        /// holds.
        /// </summary>
        public string ElementId
        {
            get => ContentDescription;
            set
            {
                if(DeviceUtils.EnableTestId)
                {
                    ContentDescription = value;
                }
            }
        }

        /// <summary>
        /// Reads and writes the view's Text directly, under the name the interface uses.
        /// </summary>
        public string TextValue
        {
            get => Text;
            set => Text = value;
        }

        public Visibility VisibilityState
        {
            get => AndroidVisibility.GetViewVisibility(this);
            set => AndroidVisibility.ApplyVisibilityToView(value, this);
        }
    }
}
