/*
 * A SwitchCompat behind IStingrayToggle. SetChecked changes the state with the change handler
 * detached, so the click action runs only for toggles the user makes. SetClickAction stores the
 * action and makes sure one handler is subscribed to CheckedChange. DescriptionText and TitleText
 * are stored values that nothing here applies to the view.
 */
using Android.Content;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Cyrodor.UI.Android.API.Utils;
using Cyrodor.UI.Core.Component;
using Cyrodor.UI.Core.Utils;
using System;
using Object = Java.Lang.Object;

namespace Cyrodor.UI.Android.API.Component
{
    public class StingraySwitch : SwitchCompat, IStingrayToggle
    {
        private Action checkedChangeAction;

        public StingraySwitch(Context context) : base(context)
        {
        }

        public StingraySwitch(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public StingraySwitch(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public string DescriptionText { get; set; }

        /// <summary>
        /// ContentDescription is written only when DeviceUtils.EnableTestId is true; otherwise the
        /// setter does nothing.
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

        public string TitleText { get; set; }

        public Visibility VisibilityState
        {
            get => AndroidVisibility.GetViewVisibility(this);
            set => AndroidVisibility.ApplyVisibilityToView(value, this);
        }

        /// <summary>
        /// Re-attaching after the assignment subscribes the handler even before SetClickAction; the
        /// handler's null check keeps that harmless.
        /// </summary>
        public void SetChecked(bool value)
        {
            CheckedChange -= OnCheckedChange;
            Checked = value;
            CheckedChange += OnCheckedChange;
        }

        /// <summary>
        /// Remove-then-add keeps a single subscription however many times the action is replaced.
        /// </summary>
        public void SetClickAction(Action checkAction)
        {
            checkedChangeAction = checkAction;

            CheckedChange -= OnCheckedChange;
            CheckedChange += OnCheckedChange;
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                checkedChangeAction = null;
                CheckedChange -= OnCheckedChange;
            }

            base.Dispose(disposing);
        }

        private void OnCheckedChange(object sender, EventArgs eventArgs)
        {
            checkedChangeAction?.Invoke();
        }
    }
}
