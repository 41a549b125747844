// Stand-in for the Android platform (not Mono.Android): dialogs, shown as windows over the activity.
using System;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    /// <summary>
    /// A window whose content frame (id Android.Resource.Id.Content) is centred on the screen;
    /// Show puts it on screen above the activity, Dismiss takes it away.
    /// </summary>
    public class Dialog : Java.Lang.Object
    {
        private readonly FrameLayout content;

        public Dialog(Context context)
        {
            Context = context;
            Window = new Window(context, DispatchTouchEvent, DispatchKeyEvent);
            content = new FrameLayout(context) { Id = Android.Resource.Id.Content };
            Window.DecorView.AddView(content, new FrameLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, GravityFlags.Center));
        }

        /// <summary>
        /// The theme resource id is ignored in this stub, whereas on Android it selects the theme
        /// that styles the dialog.
        /// </summary>
        public Dialog(Context context, int themeResId) : this(context)
        {
        }

        public Context Context { get; }

        public Window Window { get; }

        public bool IsShowing { get; private set; }

        public bool Cancelable { get; private set; } = true;

        public void SetCancelable(bool flag)
        {
            Cancelable = flag;
        }

        public void SetContentView(int layoutResID)
        {
            content.RemoveAllViews();
            LayoutInflater.From(Context).Inflate(layoutResID, content, true);
        }

        public void SetContentView(View view)
        {
            content.RemoveAllViews();
            content.AddView(view);
        }

        public View FindViewById(int id)
        {
            return Window.DecorView.FindViewById(id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return Window.DecorView.FindViewById<T>(id);
        }

        public virtual void Show()
        {
            IsShowing = true;
            Window.Show();
        }

        public void Dismiss()
        {
            IsShowing = false;
            Window.Hide();
        }

        /// <summary>
        /// The Back key: a cancelable dialog is dismissed.
        /// </summary>
        public virtual void OnBackPressed()
        {
            // Android calls cancel() here, which also notifies a cancel listener before
            // dismissing; this stub only dismisses.
            if (Cancelable)
                Dismiss();
        }

        /// <summary>
        /// The Back key's up calls OnBackPressed.
        /// </summary>
        public virtual bool DispatchKeyEvent(KeyEvent e)
        {
            if (e.KeyCode != Keycode.Back)
                return false;
            if (e.Action == KeyEventActions.Up)
                OnBackPressed();
            return true;
        }

        /// <summary>
        /// A touch in screen pixels; a down outside the content of a cancelable dialog dismisses it.
        /// </summary>
        public virtual bool DispatchTouchEvent(MotionEvent ev)
        {
            if (Window.DecorView.DispatchTouchEvent(ev))
                return true;
            if (Cancelable && ev.Action == MotionEventActions.Down)
            {
                Dismiss();
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// A dialog laid out top to bottom: custom title, message (id Android.Resource.Id.Message),
    /// custom view, then the buttons (Button1 positive, Button2 negative), which run their
    /// handler and dismiss the dialog.
    /// </summary>
    public class AlertDialog : Dialog
    {
        private readonly LinearLayout panel;
        private readonly LinearLayout buttons;

        protected AlertDialog(Context context) : base(context)
        {
            panel = new LinearLayout(context) { Orientation = Orientation.Vertical };
            buttons = new LinearLayout(context) { Orientation = Orientation.Horizontal, Gravity = GravityFlags.Right };
            SetContentView(panel);
        }

        public void SetCustomTitle(View customTitleView)
        {
            panel.AddView(customTitleView, 0);
        }

        internal void AddContent(View view)
        {
            panel.AddView(view);
        }

        internal void AddButton(int id, string text, EventHandler<DialogClickEventArgs> handler, int which)
        {
            var button = new Button(Context) { Id = id, Text = text };
            button.Click += (sender, args) =>
            {
                handler?.Invoke(this, new DialogClickEventArgs(which));
                Dismiss();
            };
            buttons.AddView(button);
        }

        public override void Show()
        {
            if (buttons.Parent == null && buttons.ChildCount > 0)
                panel.AddView(buttons);
            base.Show();
        }

        public class Builder : Java.Lang.Object
        {
            private readonly Context context;
            private View customTitle;
            private string message;
            private View view;
            private string positiveText;
            private EventHandler<DialogClickEventArgs> positiveHandler;
            private string negativeText;
            private EventHandler<DialogClickEventArgs> negativeHandler;
            private bool cancelable = true;

            public Builder(Context context)
            {
                this.context = context;
            }

            public Builder SetCustomTitle(View customTitleView)
            {
                customTitle = customTitleView;
                return this;
            }

            public Builder SetMessage(string message)
            {
                this.message = message;
                return this;
            }

            public Builder SetView(View view)
            {
                this.view = view;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                positiveText = text;
                positiveHandler = handler;
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                negativeText = text;
                negativeHandler = handler;
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                this.cancelable = cancelable;
                return this;
            }

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(context);
                if (customTitle != null)
                    dialog.SetCustomTitle(customTitle);
                if (message != null)
                    dialog.AddContent(new TextView(context) { Id = Android.Resource.Id.Message, Text = message });
                if (view != null)
                    dialog.AddContent(view);
                if (negativeText != null)
                    dialog.AddButton(Android.Resource.Id.Button2, negativeText, negativeHandler, -2);
                if (positiveText != null)
                    dialog.AddButton(Android.Resource.Id.Button1, positiveText, positiveHandler, -1);
                dialog.SetCancelable(cancelable);
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }

    /// <summary>
    /// A time picker in an alert dialog; its OK button reports the time.
    /// </summary>
    public class TimePickerDialog : AlertDialog
    {
        private readonly TimePicker picker;

        /// <summary>
        /// is24HourView is ignored here, unlike Android, where it switches the picker between
        /// 12-hour and 24-hour display; Android's dialog also adds a negative Cancel button, which
        /// this stub does not.
        /// </summary>
        public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : base(context)
        {
            picker = new TimePicker(context) { Hour = hourOfDay, Minute = minute };
            AddContent(picker);
            AddButton(Android.Resource.Id.Button1, "OK", (sender, args) => callBack?.Invoke(this, new TimeSetEventArgs(picker, picker.Hour, picker.Minute)), -1);
        }

        public void UpdateTime(int hourOfDay, int minuteOfHour)
        {
            picker.Hour = hourOfDay;
            picker.Minute = minuteOfHour;
        }

        public class TimeSetEventArgs : EventArgs
        {
            public TimeSetEventArgs(TimePicker view, int hourOfDay, int minute)
            {
                View = view;
                HourOfDay = hourOfDay;
                Minute = minute;
            }

            public TimePicker View { get; }

            public int HourOfDay { get; }

            public int Minute { get; }
        }
    }
}
