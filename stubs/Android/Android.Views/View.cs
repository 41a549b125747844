// Stand-in for the Android platform (not Mono.Android): the view, with ids, frame, transforms, measure/layout, touch and click.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    using Android.Views.Animations;

    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public interface IViewParent : IJavaObject
    {
    }

    public class View : Java.Lang.Object
    {
        public const int NoId = -1;

        private ViewGroup.LayoutParams layoutParameters;
        private ViewStates visibility = ViewStates.Visible;
        private IOnTouchListener touchListener;
        private EventHandler click;
        private ViewTreeObserver floatingObserver;
        private float? pivotX;
        private float? pivotY;
        private int oldWidthSpec = int.MinValue;
        private int oldHeightSpec = int.MinValue;
        private bool measuredDimensionSet;
        private bool pressed;

        internal bool ForceLayout = true;
        internal bool LayoutRequired;
        internal Window AttachedWindow;

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        /// <summary>
        /// Reads the android: view attributes of a layout element: id, visibility, alpha,
        /// background, padding, clickable, enabled, contentDescription.
        /// </summary>
        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context)
        {
            var a = attrs as AttributeSet;
            if (a == null)
                return;
            Id = a.GetId("id");
            switch (a.Get("visibility"))
            {
                case "invisible": visibility = ViewStates.Invisible; break;
                case "gone": visibility = ViewStates.Gone; break;
            }
            Alpha = a.GetFloat("alpha", 1f);
            var background = a.Get("background");
            if (background != null)
                Background = LayoutInflater.ParseDrawable(background);
            var padding = a.GetDimension("padding", 0);
            PaddingLeft = a.GetDimension("paddingLeft", a.GetDimension("paddingStart", padding));
            PaddingTop = a.GetDimension("paddingTop", padding);
            PaddingRight = a.GetDimension("paddingRight", a.GetDimension("paddingEnd", padding));
            PaddingBottom = a.GetDimension("paddingBottom", padding);
            Clickable = a.GetBool("clickable", Clickable);
            Enabled = a.GetBool("enabled", true);
            ContentDescription = a.Get("contentDescription");
        }

        protected View(IntPtr javaReference, JniHandleOwnership transfer) : this(Android.App.Application.Context)
        {
        }

        public Context Context { get; }

        public Resources Resources
        {
            get { return Context.Resources; }
        }

        public int Id { get; set; } = NoId;

        public IViewParent Parent { get; internal set; }

        public ViewGroup.LayoutParams LayoutParameters
        {
            get { return layoutParameters; }
            set
            {
                layoutParameters = value ?? throw new ArgumentNullException(nameof(value));
                RequestLayout();
            }
        }

        public ViewStates Visibility
        {
            get { return visibility; }
            set
            {
                if (value == visibility)
                    return;
                var relayout = value == ViewStates.Gone || visibility == ViewStates.Gone;
                visibility = value;
                if (relayout)
                    RequestLayout();
            }
        }

        public float Alpha { get; set; } = 1f;

        public bool Clickable { get; set; }

        public bool Enabled { get; set; } = true;

        public string ContentDescription { get; set; }

        public bool VerticalScrollBarEnabled { get; set; } = true;

        public bool HorizontalScrollBarEnabled { get; set; } = true;

        public Drawable Background { get; set; }

        public void SetBackgroundColor(Color color)
        {
            Background = new ColorDrawable(color);
        }

        public Animation Animation { get; internal set; }

        #region Frame and transforms

        public int Left { get; private set; }

        public int Top { get; private set; }

        public int Right { get; private set; }

        public int Bottom { get; private set; }

        public int Width
        {
            get { return Right - Left; }
        }

        public int Height
        {
            get { return Bottom - Top; }
        }

        public float TranslationX { get; set; }

        public float TranslationY { get; set; }

        public float ScaleX { get; set; } = 1f;

        public float ScaleY { get; set; } = 1f;

        /// <summary>
        /// The centre of the view until set.
        /// </summary>
        public float PivotX
        {
            get { return pivotX ?? Width / 2f; }
            set { pivotX = value; }
        }

        public float PivotY
        {
            get { return pivotY ?? Height / 2f; }
            set { pivotY = value; }
        }

        /// <summary>
        /// The visual position in the parent: Left plus TranslationX.
        /// </summary>
        public float GetX()
        {
            return Left + TranslationX;
        }

        public void SetX(float x)
        {
            TranslationX = x - Left;
        }

        public float GetY()
        {
            return Top + TranslationY;
        }

        public void SetY(float y)
        {
            TranslationY = y - Top;
        }

        public int ScrollX { get; set; }

        public int ScrollY { get; set; }

        public virtual void ScrollTo(int x, int y)
        {
            // Sets the offsets directly, with no scroll-changed callback or redraw, both of which
            // Android performs when the offsets change.
            ScrollX = x;
            ScrollY = y;
        }

        public int PaddingLeft { get; private set; }

        public int PaddingTop { get; private set; }

        public int PaddingRight { get; private set; }

        public int PaddingBottom { get; private set; }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
            // Requests layout even when the values are unchanged; Android requests it only when
            // the padding actually changes.
            RequestLayout();
        }

        #endregion

        #region Tree

        public View FindViewById(int id)
        {
            return id == NoId ? null : FindViewTraversal(id);
        }

        /// <summary>
        /// The view with that id in this subtree; null when absent, InvalidCastException when it
        /// is not a T.
        /// </summary>
        public T FindViewById<T>(int id) where T : View
        {
            return (T)FindViewById(id);
        }

        internal virtual View FindViewTraversal(int id)
        {
            return Id == id ? this : null;
        }

        /// <summary>
        /// The observer of the window this view is in; before the view is attached, its own one,
        /// whose listeners move to the window's when it is attached.
        /// </summary>
        public ViewTreeObserver ViewTreeObserver
        {
            get
            {
                if (AttachedWindow != null)
                    return AttachedWindow.Observer;
                return floatingObserver ?? (floatingObserver = new ViewTreeObserver());
            }
        }

        internal virtual void DispatchAttachedToWindow(Window window)
        {
            AttachedWindow = window;
            if (floatingObserver != null)
            {
                window.Observer.Merge(floatingObserver);
                floatingObserver = null;
            }
            OnAttachedToWindow();
        }

        internal virtual void DispatchDetachedFromWindow()
        {
            // Only clears the window; Android also calls the view's onDetachedFromWindow here.
            AttachedWindow = null;
        }

        protected virtual void OnAttachedToWindow()
        {
        }

        protected virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        protected virtual void OnFinishInflate()
        {
        }

        internal void FinishInflate()
        {
            OnFinishInflate();
        }

        #endregion

        #region Measure and layout

        public int MeasuredWidth { get; private set; }

        public int MeasuredHeight { get; private set; }

        /// <summary>
        /// Marks this view and its ancestors for layout and schedules a layout pass of the window
        /// on the main looper.
        /// </summary>
        public virtual void RequestLayout()
        {
            View view = this;
            while (true)
            {
                view.ForceLayout = true;
                view.LayoutRequired = true;
                if (view.Parent is View parent)
                    view = parent;
                else
                    break;
            }
            view.AttachedWindow?.ScheduleTraversal();
        }

        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
            if (ForceLayout || widthMeasureSpec != oldWidthSpec || heightMeasureSpec != oldHeightSpec)
            {
                measuredDimensionSet = false;
                OnMeasure(widthMeasureSpec, heightMeasureSpec);
                if (!measuredDimensionSet)
                    throw new InvalidOperationException(GetType().FullName + ".OnMeasure did not call SetMeasuredDimension");
                oldWidthSpec = widthMeasureSpec;
                oldHeightSpec = heightMeasureSpec;
                LayoutRequired = true;
            }
        }

        /// <summary>
        /// By default a view takes the size offered, or its minimum size when unconstrained.
        /// </summary>
        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The minimum size is always 0 here; Android uses the larger of the view's minimum
            // width or height and its background's, so an unconstrained view with a sized
            // background measures 0 here but not on Android.
            SetMeasuredDimension(GetDefaultSize(0, widthMeasureSpec), GetDefaultSize(0, heightMeasureSpec));
        }

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            MeasuredWidth = measuredWidth;
            MeasuredHeight = measuredHeight;
            measuredDimensionSet = true;
        }

        public void Layout(int l, int t, int r, int b)
        {
            var changed = l != Left || t != Top || r != Right || b != Bottom;
            Left = l;
            Top = t;
            Right = r;
            Bottom = b;
            // No size-change callback or layout-change listeners run here, where Android calls
            // onSizeChanged and its layout-change listeners when the frame changes.
            if (changed || LayoutRequired)
                OnLayout(changed, l, t, r, b);
            LayoutRequired = false;
            ForceLayout = false;
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }

        protected virtual void OnDraw(Canvas canvas)
        {
        }

        public static int GetDefaultSize(int size, int measureSpec)
        {
            return MeasureSpec.GetMode(measureSpec) == MeasureSpecMode.Unspecified ? size : MeasureSpec.GetSize(measureSpec);
        }

        /// <summary>
        /// The wanted size, limited by an AtMost spec and replaced by an Exactly one.
        /// </summary>
        public static int ResolveSize(int size, int measureSpec)
        {
            switch (MeasureSpec.GetMode(measureSpec))
            {
                case MeasureSpecMode.AtMost:
                    return Math.Min(size, MeasureSpec.GetSize(measureSpec));
                case MeasureSpecMode.Exactly:
                    return MeasureSpec.GetSize(measureSpec);
                default:
                    return size;
            }
        }

        public static class MeasureSpec
        {
            private const int ModeMask = 3 << 30;

            public static int MakeMeasureSpec(int size, MeasureSpecMode mode)
            {
                // A negative size becomes 0 here; Android masks the size as it stands, so -1 gives
                // a size of 1073741823 there.
                return (Math.Max(size, 0) & ~ModeMask) | ((int)mode & ModeMask);
            }

            public static MeasureSpecMode GetMode(int measureSpec)
            {
                return (MeasureSpecMode)(measureSpec & ModeMask);
            }

            public static int GetSize(int measureSpec)
            {
                return measureSpec & ~ModeMask;
            }
        }

        #endregion

        #region Touch and click

        /// <summary>
        /// Raised by a down/up on the view; adding a handler makes the view clickable.
        /// </summary>
        public event EventHandler Click
        {
            add
            {
                Clickable = true;
                click += value;
            }
            remove { click -= value; }
        }

        public void SetOnTouchListener(IOnTouchListener l)
        {
            touchListener = l;
        }

        public virtual bool PerformClick()
        {
            if (click == null)
                return false;
            click(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// The touch listener first, then OnTouchEvent.
        /// </summary>
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (touchListener != null && Enabled && touchListener.OnTouch(this, e))
                return true;
            return OnTouchEvent(e);
        }

        /// <summary>
        /// A clickable view takes the touch; an up after a down on it clicks it (when enabled).
        /// </summary>
        public virtual bool OnTouchEvent(MotionEvent e)
        {
            if (!Clickable)
                return false;
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    pressed = true;
                    break;
                case MotionEventActions.Up:
                    var clicked = pressed && Enabled;
                    pressed = false;
                    if (clicked)
                        PerformClick();
                    break;
                case MotionEventActions.Move:
                    // Leaving the exact bounds cancels the press here, where Android allows the
                    // touch slop beyond the edges first, so a finger drifting a few pixels outside
                    // still clicks on Android.
                    if (e.GetX() < 0 || e.GetY() < 0 || e.GetX() >= Width || e.GetY() >= Height)
                        pressed = false;
                    break;
                case MotionEventActions.Cancel:
                    pressed = false;
                    break;
            }
            return true;
        }

        public virtual bool OnKeyPreIme(Keycode keyCode, KeyEvent e)
        {
            return false;
        }

        public interface IOnTouchListener : IJavaObject
        {
            bool OnTouch(View v, MotionEvent e);
        }

        #endregion

        #region Animation

        /// <summary>
        /// Runs a view animation on the main looper's frames.
        /// </summary>
        public void StartAnimation(Animation animation)
        {
            Animation?.Cancel();
            Animation = animation;
            animation.Start(this);
        }

        #endregion

        public override string ToString()
        {
            return GetType().Name + "{" + Id + " " + Left + "," + Top + "-" + Right + "," + Bottom + "}";
        }
    }

    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 1 << 30,
        AtMost = unchecked((int)(2u << 30))
    }
}
