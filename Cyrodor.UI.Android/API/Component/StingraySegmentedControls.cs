/*
 * A RadioGroup of StingraySegmentedControlButton children behind IStingraySegmentedControls.
 * SelectedIndex turns the checked button's id into its child position. SelectSegment checks a
 * segment in code with the change handler detached, so the click action runs only for changes it
 * does not make itself. SetClickAction stores the action and makes sure one handler is subscribed
 * to CheckedChange.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Cyrodor.UI.Core.Component;
using Cyrodor.UI.Core.Utils;
using System;
using Object = Java.Lang.Object;

namespace Cyrodor.UI.Android.API.Component
{
    public class StingraySegmentedControls : RadioGroup, IStingraySegmentedControls
    {
        private Action onSegmentChangeAction;

        public StingraySegmentedControls(Context context) : base(context)
        {
        }

        public StingraySegmentedControls(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// The checked button's id is looked up among the children and turned into its child
        /// position.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return IndexOfChild(FindViewById(CheckedRadioButtonId));
            }
        }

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

        public Visibility VisibilityState
        {
            get => Cyrodor.UI.Android.API.Utils.AndroidVisibility.GetViewVisibility(this);
            set => Cyrodor.UI.Android.API.Utils.AndroidVisibility.ApplyVisibilityToView(value, this);
        }

        public void SelectSegment(int index)
        {
            // Detaching first keeps this selection from running the click action. Re-attaching
            // afterwards subscribes the handler even if SetClickAction was never called; the
            // handler's null check covers that case.
            CheckedChange -= OnSegmentChange;
            // The child at index must be a StingraySegmentedControlButton, or the cast throws.
            var segmentButton = (StingraySegmentedControlButton)GetChildAt(index);
            segmentButton.Checked = true;
            Check(segmentButton.Id);
            CheckedChange += OnSegmentChange;
        }

        public void SetClickAction(Action clickAction)
        {
            InitClick();
            onSegmentChangeAction = clickAction;
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                CheckedChange -= OnSegmentChange;
                onSegmentChangeAction = null;
            }

            base.Dispose(disposing);
        }

        private void InitClick()
        {
            // Remove-then-add keeps a single subscription across repeated SetClickAction calls.
            CheckedChange -= OnSegmentChange;
            CheckedChange += OnSegmentChange;
        }

        private void OnSegmentChange(object sender, EventArgs eventArgs)
        {
            onSegmentChangeAction?.Invoke();
        }
    }
}
