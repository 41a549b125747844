// Stand-in for the Android platform (not Mono.Android): the widgets the code uses (text, images, buttons, bars, toasts, adapters).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// Text with a size, gravity and length filter; measured at about 0.55 × text size per
    /// character and 1.2 × text size per line.
    /// </summary>
    public class TextView : View
    {
        private string text = string.Empty;
        private float textSizePx;
        private IInputFilter[] filters = new IInputFilter[0];

        public TextView(Context context) : base(context)
        {
            textSizePx = 14 * Resources.DisplayMetrics.ScaledDensity;
        }

        public TextView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            textSizePx = 14 * Resources.DisplayMetrics.ScaledDensity;
            if (attrs is AttributeSet a)
            {
                text = a.Get("text") ?? string.Empty;
                Hint = a.Get("hint");
                textSizePx = a.GetDimension("textSize", (int)textSizePx);
                Gravity = a.GetGravity("gravity", Gravity);
            }
        }

        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            textSizePx = 14 * Resources.DisplayMetrics.ScaledDensity;
        }

        /// <summary>
        /// Setting the text applies the length filter and raises AfterTextChanged.
        /// </summary>
        public string Text
        {
            get { return text; }
            set
            {
                value = value ?? string.Empty;
                // Only length filters are applied here, and other IInputFilter kinds are skipped,
                // whereas Android runs every filter set on the view over new text.
                foreach (var filter in filters.OfType<InputFilterLengthFilter>())
                {
                    if (value.Length > filter.Max)
                        value = value.Substring(0, filter.Max);
                }
                text = value;
                RequestLayout();
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs());
            }
        }

        public string Hint { get; set; }

        /// <summary>
        /// Read in pixels, set in scaled pixels (sp), as on Android.
        /// </summary>
        public float TextSize
        {
            get { return textSizePx; }
            set { SetTextSize(ComplexUnitType.Sp, value); }
        }

        public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Left;

        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        /// <summary>
        /// The buffer type is ignored in this stub, which always stores a plain string, whereas
        /// Android uses it to choose a spannable or editable buffer for the text.
        /// </summary>
        public void SetText(string text, BufferType type)
        {
            Text = text;
        }

        public void SetTextSize(ComplexUnitType unit, float size)
        {
            textSizePx = TypedValue.ApplyDimension(unit, size, Resources.DisplayMetrics);
            RequestLayout();
        }

        public void SetFilters(IInputFilter[] filters)
        {
            this.filters = filters;
            Text = text;
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var lines = (text.Length > 0 ? text : Hint ?? string.Empty).Split('\n');
            var width = (int)Math.Ceiling(lines.Max(l => l.Length) * textSizePx * 0.55f) + PaddingLeft + PaddingRight;
            var height = (int)Math.Ceiling(lines.Length * textSizePx * 1.2f) + PaddingTop + PaddingBottom;
            SetMeasuredDimension(ResolveSize(width, widthMeasureSpec), ResolveSize(height, heightMeasureSpec));
        }

        public enum BufferType
        {
            Normal = 0,
            Spannable = 1,
            Editable = 2
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }

        public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
            Clickable = true;
        }

        public Button(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        public Button(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Clickable = !(attrs is AttributeSet a) || a.GetBool("clickable", true);
        }
    }

    /// <summary>
    /// A button with a checked state; a click toggles it before the Click handlers run.
    /// </summary>
    public class CompoundButton : Button
    {
        private bool isChecked;

        public CompoundButton(Context context) : base(context)
        {
        }

        public CompoundButton(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        public CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            isChecked = attrs is AttributeSet a && a.GetBool("checked", false);
        }

        public bool Checked
        {
            get { return isChecked; }
            set
            {
                if (value == isChecked)
                    return;
                isChecked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                (Parent as RadioGroup)?.OnChildChecked(this);
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public virtual void Toggle()
        {
            Checked = !Checked;
        }

        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context)
        {
        }

        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public RadioButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public RadioButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        /// <summary>
        /// A click checks the button; only another button of the group unchecks it.
        /// </summary>
        public override void Toggle()
        {
            if (!Checked)
                base.Toggle();
        }
    }

    /// <summary>
    /// Keeps at most one of its radio buttons checked and raises CheckedChange with its id.
    /// </summary>
    public class RadioGroup : LinearLayout
    {
        private static int nextId = 0x00F00000;
        private bool protectFromCheckedChange;

        public RadioGroup(Context context) : base(context)
        {
            Orientation = Orientation.Vertical;
        }

        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (!(attrs is AttributeSet a) || !a.Has("orientation"))
                Orientation = Orientation.Vertical;
        }

        public int CheckedRadioButtonId { get; private set; } = NoId;

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public void Check(int id)
        {
            if (id != NoId && id == CheckedRadioButtonId)
                return;
            protectFromCheckedChange = true;
            if (CheckedRadioButtonId != NoId && FindViewById(CheckedRadioButtonId) is CompoundButton previous)
                previous.Checked = false;
            if (id != NoId && FindViewById(id) is CompoundButton next)
                next.Checked = true;
            protectFromCheckedChange = false;
            SetCheckedId(id);
        }

        public override void OnViewAdded(View child)
        {
            base.OnViewAdded(child);
            if (child is RadioButton button)
            {
                if (button.Id == NoId)
                    button.Id = nextId++;
                if (button.Checked)
                    OnChildChecked(button);
            }
        }

        internal void OnChildChecked(CompoundButton button)
        {
            if (protectFromCheckedChange || !button.Checked)
                return;
            protectFromCheckedChange = true;
            if (CheckedRadioButtonId != NoId && CheckedRadioButtonId != button.Id && FindViewById(CheckedRadioButtonId) is CompoundButton previous)
                previous.Checked = false;
            protectFromCheckedChange = false;
            SetCheckedId(button.Id);
        }

        private void SetCheckedId(int id)
        {
            CheckedRadioButtonId = id;
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id));
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId)
            {
                CheckedId = checkedId;
            }

            public int CheckedId { get; }
        }
    }

    /// <summary>
    /// Shows a drawable, measured at the drawable's size.
    /// </summary>
    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            var src = (attrs as AttributeSet)?.Get("src");
            if (src != null)
                Drawable = LayoutInflater.ParseDrawable(src);
        }

        protected ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Drawable Drawable { get; private set; }

        public void SetImageDrawable(Drawable drawable)
        {
            Drawable = drawable;
            RequestLayout();
        }

        public void SetImageResource(int resId)
        {
            SetImageDrawable(Resources.GetDrawable(resId));
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var width = Math.Max(0, Drawable?.IntrinsicWidth ?? 0) + PaddingLeft + PaddingRight;
            var height = Math.Max(0, Drawable?.IntrinsicHeight ?? 0) + PaddingTop + PaddingBottom;
            SetMeasuredDimension(ResolveSize(width, widthMeasureSpec), ResolveSize(height, heightMeasureSpec));
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
            Clickable = true;
        }

        public ImageButton(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Clickable = !(attrs is AttributeSet a) || a.GetBool("clickable", true);
        }
    }

    /// <summary>
    /// A progress between 0 and Max (100 by default); 48 dp square unless sized.
    /// </summary>
    public class ProgressBar : View
    {
        private int max = 100;
        private int progress;

        public ProgressBar(Context context) : base(context)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            if (attrs is AttributeSet a)
            {
                max = a.GetInt("max", max);
                progress = Math.Max(0, Math.Min(max, a.GetInt("progress", 0)));
            }
        }

        protected ProgressBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int Max
        {
            get { return max; }
            set
            {
                max = Math.Max(0, value);
                if (progress > max)
                    SetProgress(max, false);
            }
        }

        /// <summary>
        /// Kept between 0 and Max.
        /// </summary>
        public int Progress
        {
            get { return progress; }
            set { SetProgress(value, false); }
        }

        internal void SetProgress(int value, bool fromUser)
        {
            value = Math.Max(0, Math.Min(max, value));
            if (value == progress)
                return;
            progress = value;
            OnProgressChanged(fromUser);
        }

        internal virtual void OnProgressChanged(bool fromUser)
        {
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var size = (int)(48 * Resources.DisplayMetrics.Density);
            SetMeasuredDimension(ResolveSize(size + PaddingLeft + PaddingRight, widthMeasureSpec), ResolveSize(size + PaddingTop + PaddingBottom, heightMeasureSpec));
        }
    }

    /// <summary>
    /// A progress bar the user drags: a touch sets the progress from its x position between
    /// StartTrackingTouch and StopTrackingTouch.
    /// </summary>
    public class SeekBar : ProgressBar
    {
        public SeekBar(Context context) : base(context)
        {
        }

        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public SeekBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        public event EventHandler<StartTrackingTouchEventArgs> StartTrackingTouch;

        public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch;

        internal override void OnProgressChanged(bool fromUser)
        {
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, Progress, fromUser));
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (!Enabled)
                return false;
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    StartTrackingTouch?.Invoke(this, new StartTrackingTouchEventArgs(this));
                    TrackTouch(e);
                    break;
                case MotionEventActions.Move:
                    TrackTouch(e);
                    break;
                case MotionEventActions.Up:
                    TrackTouch(e);
                    StopTrackingTouch?.Invoke(this, new StopTrackingTouchEventArgs(this));
                    break;
                case MotionEventActions.Cancel:
                    StopTrackingTouch?.Invoke(this, new StopTrackingTouchEventArgs(this));
                    break;
            }
            return true;
        }

        private void TrackTouch(MotionEvent e)
        {
            var available = Math.Max(1, Width - PaddingLeft - PaddingRight);
            SetProgress((int)Math.Round((e.GetX() - PaddingLeft) / available * Max), true);
        }

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser)
            {
                SeekBar = seekBar;
                Progress = progress;
                FromUser = fromUser;
            }

            public SeekBar SeekBar { get; }

            public int Progress { get; }

            public bool FromUser { get; }
        }

        public class StartTrackingTouchEventArgs : EventArgs
        {
            public StartTrackingTouchEventArgs(SeekBar seekBar)
            {
                SeekBar = seekBar;
            }

            public SeekBar SeekBar { get; }
        }

        public class StopTrackingTouchEventArgs : EventArgs
        {
            public StopTrackingTouchEventArgs(SeekBar seekBar)
            {
                SeekBar = seekBar;
            }

            public SeekBar SeekBar { get; }
        }
    }

    public class TimePicker : FrameLayout
    {
        public TimePicker(Context context) : base(context)
        {
        }

        public TimePicker(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Hour and Minute are plain stored values in this stub, with no range check and no
        /// time-changed notification, whereas Android's TimePicker limits them to a valid time and
        /// notifies its time-changed listener when they change.
        /// </summary>
        public int Hour { get; set; }

        public int Minute { get; set; }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    /// <summary>
    /// Show writes the toast's text to logcat ("I/Toast: ...").
    /// </summary>
    public class Toast : Java.Lang.Object
    {
        /// <summary>
        /// The context is ignored in this stub, and nothing is drawn on screen.
        /// </summary>
        public Toast(Context context)
        {
        }

        public ToastLength Duration { get; set; }

        public View View { get; set; }

        /// <summary>
        /// Gravity and offsets are ignored in this stub, whereas Android uses them to place the
        /// toast on screen.
        /// </summary>
        public void SetGravity(GravityFlags gravity, int xOffset, int yOffset)
        {
        }

        public void Show()
        {
            Log.Info("Toast", string.Join(" ", Texts(View)));
        }

        /// <summary>
        /// Does nothing in this stub, whereas Android hides a toast that is showing or not yet
        /// shown.
        /// </summary>
        public void Cancel()
        {
        }

        private static IEnumerable<string> Texts(View view)
        {
            if (view is TextView textView)
                yield return textView.Text;
            if (view is ViewGroup group)
            {
                for (var i = 0; i < group.ChildCount; i++)
                {
                    foreach (var text in Texts(group.GetChildAt(i)))
                        yield return text;
                }
            }
        }
    }

    public interface IAdapter : IJavaObject
    {
        int Count { get; }

        View GetView(int position, View convertView, ViewGroup parent);

        void RegisterDataSetObserver(DataSetObserver observer);

        void UnregisterDataSetObserver(DataSetObserver observer);
    }

    public interface IListAdapter : IAdapter
    {
    }

    /// <summary>
    /// An adapter that tells its observers when its data changed.
    /// </summary>
    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        private readonly List<DataSetObserver> observers = new List<DataSetObserver>();

        public abstract int Count { get; }

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public void RegisterDataSetObserver(DataSetObserver observer)
        {
            observers.Add(observer);
        }

        public void UnregisterDataSetObserver(DataSetObserver observer)
        {
            observers.Remove(observer);
        }

        public void NotifyDataSetChanged()
        {
            foreach (var observer in observers.ToArray())
                observer.OnChanged();
        }
    }
}
