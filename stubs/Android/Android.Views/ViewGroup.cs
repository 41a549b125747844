// Stand-in for the Android platform (not Mono.Android): view groups, layout parameters and touch dispatch by hit test.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    /// <summary>
    /// Keeps an ordered child list with parent and window attachment, routes each touch gesture to
    /// the child that took its down event, and supplies the layout-parameter and measure-spec
    /// helpers the layouts use. Adding a child first brings its parameters into this group's kind,
    /// then inserts, attaches and requests a layout. Removing a child clears the touch target if it
    /// pointed at that child.
    /// </summary>
    public abstract class ViewGroup : View, IViewParent
    {
        private readonly List<View> children = new List<View>();
        private View touchTarget;

        protected ViewGroup(Context context) : base(context)
        {
        }

        protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int ChildCount
        {
            get { return children.Count; }
        }

        /// <summary>
        /// Nothing is drawn here, so there is nothing to clip.
        /// </summary>
        public void SetClipChildren(bool clipChildren)
        {
        }

        public View GetChildAt(int index)
        {
            return index >= 0 && index < children.Count ? children[index] : null;
        }

        public int IndexOfChild(View child)
        {
            return children.IndexOf(child);
        }

        public virtual void AddView(View child)
        {
            AddView(child, -1);
        }

        public virtual void AddView(View child, int index)
        {
            AddView(child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams());
        }

        public virtual void AddView(View child, LayoutParams @params)
        {
            AddView(child, -1, @params);
        }

        /// <summary>
        /// A child already in a group throws, as on Android. Parameters of another layout's kind
        /// are converted to this group's kind.
        /// </summary>
        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            if (child.Parent != null)
                throw new InvalidOperationException("The specified child already has a parent. You must call RemoveView() on the child's parent first.");
            if (!CheckLayoutParams(@params))
                @params = GenerateLayoutParams(@params);
            child.LayoutParameters = @params;
            children.Insert(index < 0 ? children.Count : index, child);
            child.Parent = this;
            if (AttachedWindow != null)
                child.DispatchAttachedToWindow(AttachedWindow);
            OnViewAdded(child);
            RequestLayout();
        }

        public virtual void OnViewAdded(View child)
        {
        }

        public virtual void RemoveView(View view)
        {
            var index = children.IndexOf(view);
            if (index >= 0)
                RemoveViewAt(index);
        }

        public virtual void RemoveViewAt(int index)
        {
            var child = children[index];
            children.RemoveAt(index);
            Detach(child);
            RequestLayout();
        }

        public virtual void RemoveAllViews()
        {
            var removed = children.ToArray();
            children.Clear();
            foreach (var child in removed)
                Detach(child);
            RequestLayout();
        }

        private void Detach(View child)
        {
            if (touchTarget == child)
                touchTarget = null;
            child.Parent = null;
            if (child.AttachedWindow != null)
                child.DispatchDetachedFromWindow();
        }

        internal override View FindViewTraversal(int id)
        {
            if (Id == id)
                return this;
            foreach (var child in children.ToArray())
            {
                var found = child.FindViewTraversal(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        internal override void DispatchAttachedToWindow(Window window)
        {
            base.DispatchAttachedToWindow(window);
            foreach (var child in children.ToArray())
                child.DispatchAttachedToWindow(window);
        }

        internal override void DispatchDetachedFromWindow()
        {
            foreach (var child in children.ToArray())
                child.DispatchDetachedFromWindow();
            base.DispatchDetachedFromWindow();
        }

        #region Layout parameters

        protected virtual LayoutParams GenerateDefaultLayoutParams()
        {
            return new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        }

        public virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs)
        {
            return new LayoutParams(Context, attrs);
        }

        protected virtual LayoutParams GenerateLayoutParams(LayoutParams p)
        {
            return p;
        }

        protected virtual bool CheckLayoutParams(LayoutParams p)
        {
            return p != null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int FillParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public LayoutParams(LayoutParams source) : this(source.Width, source.Height)
            {
            }

            public LayoutParams(Context c, IAttributeSet attrs)
            {
                var a = (AttributeSet)attrs;
                Width = a.GetDimension("layout_width", WrapContent);
                Height = a.GetDimension("layout_height", WrapContent);
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            public MarginLayoutParams(LayoutParams source) : base(source)
            {
                if (source is MarginLayoutParams margins)
                {
                    LeftMargin = margins.LeftMargin;
                    TopMargin = margins.TopMargin;
                    RightMargin = margins.RightMargin;
                    BottomMargin = margins.BottomMargin;
                }
            }

            public MarginLayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                var a = (AttributeSet)attrs;
                // Here layout_margin is only the fallback for the side-specific attributes,
                // whereas in Android's MarginLayoutParams a set layout_margin overrides all four
                // sides.
                var margin = a.GetDimension("layout_margin", 0);
                LeftMargin = a.GetDimension("layout_marginLeft", a.GetDimension("layout_marginStart", margin));
                TopMargin = a.GetDimension("layout_marginTop", margin);
                RightMargin = a.GetDimension("layout_marginRight", a.GetDimension("layout_marginEnd", margin));
                BottomMargin = a.GetDimension("layout_marginBottom", margin);
            }

            public int LeftMargin { get; set; }

            public int TopMargin { get; set; }

            public int RightMargin { get; set; }

            public int BottomMargin { get; set; }
        }

        #endregion

        #region Measure

        /// <summary>
        /// The spec a child gets from the parent's spec and the child's layout size, as Android's
        /// getChildMeasureSpec.
        /// </summary>
        public static int GetChildMeasureSpec(int spec, int padding, int childDimension)
        {
            var mode = MeasureSpec.GetMode(spec);
            var size = Math.Max(0, MeasureSpec.GetSize(spec) - padding);
            if (childDimension >= 0)
                return MeasureSpec.MakeMeasureSpec(childDimension, MeasureSpecMode.Exactly);
            if (childDimension == LayoutParams.MatchParent)
                return mode == MeasureSpecMode.Unspecified ? MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified) : MeasureSpec.MakeMeasureSpec(size, mode);
            return mode == MeasureSpecMode.Unspecified ? MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified) : MeasureSpec.MakeMeasureSpec(size, MeasureSpecMode.AtMost);
        }

        protected virtual void MeasureChildWithMargins(View child, int parentWidthMeasureSpec, int widthUsed, int parentHeightMeasureSpec, int heightUsed)
        {
            var lp = child.LayoutParameters;
            child.Measure(
                GetChildMeasureSpec(parentWidthMeasureSpec, PaddingLeft + PaddingRight + HorizontalMargins(child) + widthUsed, lp.Width),
                GetChildMeasureSpec(parentHeightMeasureSpec, PaddingTop + PaddingBottom + VerticalMargins(child) + heightUsed, lp.Height));
        }

        internal static int HorizontalMargins(View child)
        {
            return child.LayoutParameters is MarginLayoutParams m ? m.LeftMargin + m.RightMargin : 0;
        }

        internal static int VerticalMargins(View child)
        {
            return child.LayoutParameters is MarginLayoutParams m ? m.TopMargin + m.BottomMargin : 0;
        }

        internal static MarginLayoutParams Margins(View child)
        {
            return child.LayoutParameters as MarginLayoutParams ?? new MarginLayoutParams(child.LayoutParameters);
        }

        #endregion

        #region Touch

        public virtual bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return false;
        }

        /// <summary>
        /// A down goes to the topmost visible child under the point (in the child's coordinates,
        /// scroll and transforms included) that takes it; that child then gets the rest of the
        /// gesture. Without one, this group handles the touch itself as a view.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            var action = e.Action;
            // Only Down, Up and Cancel are told apart. A second pointer's down or up goes whole to
            // the current target, or to this group. Android by default splits multi-pointer
            // events, so another child can take a second finger.
            if (action == MotionEventActions.Down)
                touchTarget = null;

            var intercepted = action == MotionEventActions.Down || touchTarget != null ? OnInterceptTouchEvent(e) : true;
            var handled = false;
            var alreadyDispatched = false;

            if (!intercepted && action == MotionEventActions.Down)
            {
                for (var i = children.Count - 1; i >= 0; i--)
                {
                    var child = children[i];
                    if (child.Visibility != ViewStates.Visible && child.Animation == null)
                        continue;
                    if (!ToChild(child, e.GetX(), e.GetY(), out var x, out var y) || x < 0 || y < 0 || x >= child.Width || y >= child.Height)
                        continue;
                    if (DispatchToChild(child, e))
                    {
                        touchTarget = child;
                        alreadyDispatched = true;
                        handled = true;
                        break;
                    }
                }
            }

            if (touchTarget == null)
            {
                handled = base.DispatchTouchEvent(e);
            }
            else if (!alreadyDispatched)
            {
                if (intercepted)
                {
                    var cancel = MotionEvent.Obtain(e);
                    cancel.Action = MotionEventActions.Cancel;
                    DispatchToChild(touchTarget, cancel);
                    touchTarget = null;
                    handled = true;
                }
                else
                {
                    handled = DispatchToChild(touchTarget, e);
                }
            }

            if (action == MotionEventActions.Up || action == MotionEventActions.Cancel)
                touchTarget = null;
            return handled;
        }

        private bool DispatchToChild(View child, MotionEvent e)
        {
            float x = e.GetX(), y = e.GetY();
            ToChild(child, x, y, out var childX, out var childY);
            e.SetLocation(childX, childY);
            var handled = child.DispatchTouchEvent(e);
            e.SetLocation(x, y);
            return handled;
        }

        private bool ToChild(View child, float x, float y, out float childX, out float childY)
        {
            // Only scroll, translation and scale about the pivot are undone. Rotation is not,
            // whereas Android maps the point through the inverse of the child's whole matrix.
            var px = x + ScrollX - child.Left - child.TranslationX - child.PivotX;
            var py = y + ScrollY - child.Top - child.TranslationY - child.PivotY;
            childX = (child.ScaleX == 0 ? 0 : px / child.ScaleX) + child.PivotX;
            childY = (child.ScaleY == 0 ? 0 : py / child.ScaleY) + child.PivotY;
            return child.ScaleX != 0 && child.ScaleY != 0;
        }

        #endregion
    }
}
