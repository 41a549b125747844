/*
 * Presents three Android views, a title, a description and a compound button, as one toggle
 * control behind IStingrayToggle. Most properties pass straight through to one of the views. The
 * constructor hooks the button's click event to a stored action that callers set later. Dispose
 * unhooks that handler and disposes all three views, so none of them may be used afterwards.
 */
using System;
using Cyrodor.UI.Android.API.Utils;
using Cyrodor.UI.Core.Component;
using Cyrodor.UI.Core.Utils;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Object = Java.Lang.Object;

namespace Cyrodor.UI.Android.API.Component
{
    public class StingrayToggle : IStingrayToggle
    {
        private readonly TextView descriptionView;
        private readonly TextView titleView;
        private readonly CompoundButton toggleView;
        /// <summary>
        /// Holds the callback run on each button click; it stays null until SetClickAction is
        /// called.
        /// </summary>
        private Action toggleClick;

        /// <summary>
        ///     Sets the toggled state
        /// </summary>
        /// <value><c>true</c> if on; otherwise, <c>false</c>.</value>
        public bool Checked
        {
            get => toggleView.Checked;
            set => toggleView.Checked = value;
        }

        /// <summary>
        ///     Indicates whether or not the element supports click
        /// </summary>
        public bool Clickable
        {
            get => toggleView.Clickable;
            set => toggleView.Clickable = value;
        }

        /// <summary>
        ///     Description view
        /// </summary>
        /// <value>The description text.</value>
        public string DescriptionText
        {
            get => descriptionView.Text;
            set => descriptionView.Text = value;
        }

        /// <summary>
        ///     The element id of a ui control
        /// </summary>
        public string ElementId
        {
            get => toggleView.ContentDescription;
            set
            {
                // The ElementId setter only writes when DeviceUtils.EnableTestId is true;
                // otherwise the assignment is dropped and the getter returns whatever the button
                // already holds.
                if (DeviceUtils.EnableTestId)
                {
                    toggleView.ContentDescription = value;
                }
            }
        }

        /// <summary>
        /// The getter reads only the button, but the setter applies the value to all three views so
        /// the labels dim together with the switch.
        /// </summary>
        public bool Enabled
        {
            get => toggleView.Enabled;
            set
            {
                toggleView.Enabled = value;
                titleView.Enabled = value;
                descriptionView.Enabled = value;
            }
        }

        /// <summary>
        ///     Title view
        /// </summary>
        /// <value>The title text.</value>
        public string TitleText
        {
            get => titleView.Text;
            set => titleView.Text = value;
        }

        /// <summary>
        ///     Gets or sets the visibility state.
        /// </summary>
        /// <value>The state of the visibility.</value>
        public Visibility VisibilityState
        {
            // Visibility is read from and applied to the button alone; the title and description
            // views keep their own visibility.
            get => AndroidVisibility.GetViewVisibility(toggleView);
            set => AndroidVisibility.ApplyVisibilityToView(value, toggleView);
        }

        public StingrayToggle(TextView titleView, TextView descriptionView, CompoundButton toggleView)
        {
            this.titleView = titleView;
            this.descriptionView = descriptionView;
            this.toggleView = toggleView;
            // Dispose removes this same handler, so subscribing here and unsubscribing there stay
            // paired.
            this.toggleView.Click += ToggleViewOnClick;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <param name="clickAction">Click action.</param>
        public void SetClickAction(Action clickAction)
        {
            // This replaces any earlier action rather than adding to it, and passing null stops
            // the callbacks.
            toggleClick = clickAction;
        }

        protected virtual void Dispose(bool disposing)
        {
            // With disposing false nothing runs. The action is cleared and the handler detached
            // before the views are disposed.
            if (disposing)
            {
                toggleClick = null;
                toggleView.Click -= ToggleViewOnClick;
                toggleView.Dispose();
                titleView.Dispose();
                descriptionView.Dispose();
            }
        }

        private void ToggleViewOnClick(object sender, EventArgs eventArgs)
        {
            // The null check makes clicks before SetClickAction, or after a null action is set, do
            // nothing here.
            toggleClick?.Invoke();
        }

    }
}
