/*
 * Puts an Android EditText behind IStingrayEditText, adding a test id, visibility mapping, a
 * back-key dismiss hook and after-text-changed callbacks. Both SetAfterTextChanged overloads store
 * their callback in a field and route the view's AfterTextChanged event to one private handler,
 * OnAfterTextChanged. That handler runs the callback that takes arguments when one is set, and
 * otherwise the plain one. Dispose detaches the handler before the base view is released.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cyrodor.UI.Android.API.Utils;
using Cyrodor.UI.Core.Component;
using Cyrodor.UI.Core.Utils;
using System;
using Object = Java.Lang.Object;
using KeyEvent = Android.Views.KeyEvent;
using Android.Text;

namespace Cyrodor.UI.Android.API.Component
{
    public class StingrayEditText : EditText, IStingrayEditText
    {
        /// <summary>
        /// Plain callback, run only when actionWithArgs is null.
        /// </summary>
        private Action action;
        private Action<object, AfterTextChangedEventArgs> actionWithArgs;

        public StingrayEditText(Context context) : base(context)
        {
        }

        public StingrayEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public StingrayEditText(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        protected StingrayEditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// The setter writes ContentDescription only when DeviceUtils.EnableTestId is true;
        /// otherwise it does nothing, and the getter returns whatever ContentDescription already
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

        public Action OnKeyboardDismiss { get; set; }

        public Visibility VisibilityState
        {
            get => AndroidVisibility.GetViewVisibility(this);
            set => AndroidVisibility.ApplyVisibilityToView(value, this);
        }

        /// <summary>
        /// Explicit interface members forward straight to the view's own Hint and Text.
        /// </summary>
        string IStingrayEditText.Hint
        {
            get => Hint;
            set => Hint = value;
        }

        string IStingrayEditText.Text
        {
            get => Text;
            set => Text = value;
        }

        /// <summary>
        /// Back is intercepted before the keyboard handles it only when a dismiss callback is set;
        /// returning true consumes it. The callback runs once a press, on its key-down.
        /// </summary>
        public override bool OnKeyPreIme(Keycode keyCode, KeyEvent e)
        {
            if(keyCode == Keycode.Back && OnKeyboardDismiss != null)
            {
                if (e.Action == KeyEventActions.Down) OnKeyboardDismiss();
                return true;
            }
            return base.OnKeyPreIme(keyCode, e);
        }

        /// <summary>
        /// Only this overload's field is replaced and the other one is kept. When both are set, the
        /// callback with arguments wins in OnAfterTextChanged.
        /// </summary>
        public void SetAfterTextChanged(Action<object, AfterTextChangedEventArgs> textChangedAction)
        {
            InitAfterTextChanged();
            this.actionWithArgs = textChangedAction;
        }

        public void SetAfterTextChanged(Action editAction)
        {
            InitAfterTextChanged();
            this.action = editAction;
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                AfterTextChanged -= OnAfterTextChanged;
                OnKeyboardDismiss = null;
                actionWithArgs = null;
            }

            base.Dispose(disposing);
        }

        private void InitAfterTextChanged()
        {
            // Removing first keeps exactly one subscription however often a setter is called;
            // removing a handler that is not attached has no effect.
            AfterTextChanged -= OnAfterTextChanged;
            AfterTextChanged += OnAfterTextChanged;
        }

        private void OnAfterTextChanged(object sender, AfterTextChangedEventArgs args)
        {
            // Returning after the call means the plain action never runs as well.
            if(actionWithArgs != null)
            {
                actionWithArgs(sender, args);
                return;
            }
            if(action != null)
            {
                action();
            }
        }
    }
}
