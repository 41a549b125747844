// Stand-in for the Android platform (not Mono.Android): FrameLayout, LinearLayout, RelativeLayout and ScrollView with a simple measure and layout pass.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Animation;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// Implements four layouts on the ViewGroup measure helpers. Each measures its visible children
    /// from its own LayoutParams kind (frame gravity, linear weight, relative rules, scroll
    /// content) and places them in OnLayout from the measured sizes. RelativeLayout resolves
    /// positions while measuring: it caches a frame per child and follows sibling anchors
    /// recursively, so its OnLayout only replays those frames. ScrollView reuses FrameLayout and
    /// clamps the scroll offset after every layout.
    /// </summary>
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1
    }

    /// <summary>
    /// Stacks its children, each placed by its layout gravity (top-left by default).
    /// </summary>
    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
        {
            return new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
        }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs)
        {
            return new LayoutParams(Context, attrs);
        }

        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p)
        {
            return new LayoutParams(p);
        }

        protected override bool CheckLayoutParams(ViewGroup.LayoutParams p)
        {
            return p is LayoutParams;
        }

        /// <summary>
        /// As big as the largest child (plus padding) within the spec; match-parent children are
        /// measured again to the final size.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Unlike Android's FrameLayout, this size takes no account of the view's minimum width
            // and height or of a foreground drawable.
            int maxWidth = 0, maxHeight = 0;
            var matchChildren = new List<View>();
            var measureMatch = MeasureSpec.GetMode(widthMeasureSpec) != MeasureSpecMode.Exactly || MeasureSpec.GetMode(heightMeasureSpec) != MeasureSpecMode.Exactly;
            for (var i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                if (child.Visibility == ViewStates.Gone)
                    continue;
                MeasureChildWithMargins(child, widthMeasureSpec, 0, heightMeasureSpec, 0);
                maxWidth = Math.Max(maxWidth, child.MeasuredWidth + HorizontalMargins(child));
                maxHeight = Math.Max(maxHeight, child.MeasuredHeight + VerticalMargins(child));
                if (measureMatch && (child.LayoutParameters.Width == ViewGroup.LayoutParams.MatchParent || child.LayoutParameters.Height == ViewGroup.LayoutParams.MatchParent))
                    matchChildren.Add(child);
            }
            SetMeasuredDimension(ResolveSize(maxWidth + PaddingLeft + PaddingRight, widthMeasureSpec),
                ResolveSize(maxHeight + PaddingTop + PaddingBottom, heightMeasureSpec));

            if (matchChildren.Count > 1)
            {
                foreach (var child in matchChildren)
                {
                    var lp = child.LayoutParameters;
                    var widthSpec = lp.Width == ViewGroup.LayoutParams.MatchParent
                        ? MeasureSpec.MakeMeasureSpec(MeasuredWidth - PaddingLeft - PaddingRight - HorizontalMargins(child), MeasureSpecMode.Exactly)
                        : GetChildMeasureSpec(widthMeasureSpec, PaddingLeft + PaddingRight + HorizontalMargins(child), lp.Width);
                    var heightSpec = lp.Height == ViewGroup.LayoutParams.MatchParent
                        ? MeasureSpec.MakeMeasureSpec(MeasuredHeight - PaddingTop - PaddingBottom - VerticalMargins(child), MeasureSpecMode.Exactly)
                        : GetChildMeasureSpec(heightMeasureSpec, PaddingTop + PaddingBottom + VerticalMargins(child), lp.Height);
                    child.Measure(widthSpec, heightSpec);
                }
            }
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            for (var i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                if (child.Visibility == ViewStates.Gone)
                    continue;
                var lp = Margins(child);
                var gravity = child.LayoutParameters is LayoutParams frame && (int)frame.Gravity != -1 ? frame.Gravity : GravityFlags.Top | GravityFlags.Left;
                var childLeft = Views.Gravity.Horizontal(gravity, PaddingLeft, right - left - PaddingRight, child.MeasuredWidth, lp.LeftMargin, lp.RightMargin);
                var childTop = Views.Gravity.Vertical(gravity, PaddingTop, bottom - top - PaddingBottom, child.MeasuredHeight, lp.TopMargin, lp.BottomMargin);
                child.Layout(childLeft, childTop, childLeft + child.MeasuredWidth, childTop + child.MeasuredHeight);
            }
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height)
            {
                Gravity = gravity;
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
                if (source is LayoutParams frame)
                    Gravity = frame.Gravity;
            }

            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                Gravity = ((AttributeSet)attrs).GetGravity("layout_gravity", (GravityFlags)(-1));
            }

            /// <summary>
            /// -1 until set: top-left.
            /// </summary>
            public GravityFlags Gravity { get; set; } = (GravityFlags)(-1);
        }
    }

    /// <summary>
    /// Lines its children up horizontally or vertically; layout weights share the space left.
    /// </summary>
    public class LinearLayout : ViewGroup
    {
        private Orientation orientation;
        private GravityFlags gravity = GravityFlags.Top | GravityFlags.Left;

        public LinearLayout(Context context) : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            if (attrs is AttributeSet a)
            {
                orientation = a.Get("orientation") == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
                gravity = a.GetGravity("gravity", gravity);
            }
        }

        protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Orientation Orientation
        {
            get { return orientation; }
            set
            {
                orientation = value;
                RequestLayout();
            }
        }

        public GravityFlags Gravity
        {
            get { return gravity; }
            set
            {
                gravity = value;
                RequestLayout();
            }
        }

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
        {
            return orientation == Orientation.Vertical
                ? new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
                : new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
        }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs)
        {
            return new LayoutParams(Context, attrs);
        }

        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p)
        {
            return new LayoutParams(p);
        }

        protected override bool CheckLayoutParams(ViewGroup.LayoutParams p)
        {
            return p is LayoutParams;
        }

        private static float Weight(View child)
        {
            return child.LayoutParameters is LayoutParams lp ? lp.Weight : 0f;
        }

        private static GravityFlags ChildGravity(View child, GravityFlags defaultGravity)
        {
            return child.LayoutParameters is LayoutParams lp && (int)lp.Gravity != -1 ? lp.Gravity : defaultGravity;
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var vertical = orientation == Orientation.Vertical;
            var mainSpec = vertical ? heightMeasureSpec : widthMeasureSpec;
            var crossSpec = vertical ? widthMeasureSpec : heightMeasureSpec;
            var mainPadding = vertical ? PaddingTop + PaddingBottom : PaddingLeft + PaddingRight;
            var crossPadding = vertical ? PaddingLeft + PaddingRight : PaddingTop + PaddingBottom;
            var children = Enumerable.Range(0, ChildCount).Select(GetChildAt).Where(c => c.Visibility != ViewStates.Gone).ToList();
            // The divisor is always the sum of the child weights. Android's weightSum attribute,
            // which can set the divisor instead, is not read.
            var totalWeight = children.Sum(Weight);

            int Main(View c) => vertical ? c.MeasuredHeight : c.MeasuredWidth;
            int Cross(View c) => vertical ? c.MeasuredWidth : c.MeasuredHeight;
            int MainMargins(View c) => vertical ? VerticalMargins(c) : HorizontalMargins(c);
            int CrossMargins(View c) => vertical ? HorizontalMargins(c) : VerticalMargins(c);
            int MainSize(View c) => vertical ? c.LayoutParameters.Height : c.LayoutParameters.Width;
            int CrossSize(View c) => vertical ? c.LayoutParameters.Width : c.LayoutParameters.Height;
            void MeasureMainCross(View c, int childMainSpec, int childCrossSpec) => c.Measure(vertical ? childCrossSpec : childMainSpec, vertical ? childMainSpec : childCrossSpec);

            var total = 0;
            var skipped = new List<View>();
            foreach (var child in children)
            {
                if (Weight(child) > 0 && MainSize(child) == 0 && MeasureSpec.GetMode(mainSpec) == MeasureSpecMode.Exactly)
                {
                    skipped.Add(child);
                    total += MainMargins(child);
                    continue;
                }
                var used = totalWeight == 0 ? total : 0;
                if (vertical)
                    MeasureChildWithMargins(child, widthMeasureSpec, 0, heightMeasureSpec, used);
                else
                    MeasureChildWithMargins(child, widthMeasureSpec, used, heightMeasureSpec, 0);
                total += Main(child) + MainMargins(child);
            }

            var mainSize = ResolveSize(total + mainPadding, mainSpec);
            var remaining = mainSize - total - mainPadding;
            if (totalWeight > 0 && (remaining != 0 || skipped.Count > 0))
            {
                foreach (var child in children.Where(c => Weight(c) > 0))
                {
                    // Each share is taken from the full remaining space, so rounding remainders
                    // are dropped. For example, 100 px over three weights of 1 gives 33, 33 and 33
                    // here. Android deducts each share and its weight before computing the next,
                    // so it gives 33, 33 and 34.
                    var share = (int)(Weight(child) * remaining / totalWeight);
                    var childMain = skipped.Contains(child) ? share : Math.Max(0, Main(child) + share);
                    MeasureMainCross(child, MeasureSpec.MakeMeasureSpec(Math.Max(0, childMain), MeasureSpecMode.Exactly),
                        GetChildMeasureSpec(crossSpec, crossPadding + CrossMargins(child), CrossSize(child)));
                }
            }

            var maxCross = children.Count == 0 ? 0 : children.Max(c => Cross(c) + CrossMargins(c));
            var crossSize = ResolveSize(maxCross + crossPadding, crossSpec);
            SetMeasuredDimension(vertical ? crossSize : mainSize, vertical ? mainSize : crossSize);

            if (MeasureSpec.GetMode(crossSpec) != MeasureSpecMode.Exactly)
            {
                foreach (var child in children.Where(c => CrossSize(c) == ViewGroup.LayoutParams.MatchParent))
                {
                    MeasureMainCross(child, MeasureSpec.MakeMeasureSpec(Main(child), MeasureSpecMode.Exactly),
                        MeasureSpec.MakeMeasureSpec(Math.Max(0, crossSize - crossPadding - CrossMargins(child)), MeasureSpecMode.Exactly));
                }
            }
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            var children = Enumerable.Range(0, ChildCount).Select(GetChildAt).Where(c => c.Visibility != ViewStates.Gone).ToList();
            if (orientation == Orientation.Vertical)
            {
                var total = children.Sum(c => c.MeasuredHeight + VerticalMargins(c));
                var childTop = Views.Gravity.Vertical(gravity, PaddingTop, bottom - top - PaddingBottom, total, 0, 0);
                foreach (var child in children)
                {
                    var lp = Margins(child);
                    var childLeft = Views.Gravity.Horizontal(ChildGravity(child, gravity), PaddingLeft, right - left - PaddingRight, child.MeasuredWidth, lp.LeftMargin, lp.RightMargin);
                    childTop += lp.TopMargin;
                    child.Layout(childLeft, childTop, childLeft + child.MeasuredWidth, childTop + child.MeasuredHeight);
                    childTop += child.MeasuredHeight + lp.BottomMargin;
                }
            }
            else
            {
                var total = children.Sum(c => c.MeasuredWidth + HorizontalMargins(c));
                var childLeft = Views.Gravity.Horizontal(gravity, PaddingLeft, right - left - PaddingRight, total, 0, 0);
                foreach (var child in children)
                {
                    var lp = Margins(child);
                    var childTop = Views.Gravity.Vertical(ChildGravity(child, gravity), PaddingTop, bottom - top - PaddingBottom, child.MeasuredHeight, lp.TopMargin, lp.BottomMargin);
                    childLeft += lp.LeftMargin;
                    child.Layout(childLeft, childTop, childLeft + child.MeasuredWidth, childTop + child.MeasuredHeight);
                    childLeft += child.MeasuredWidth + lp.RightMargin;
                }
            }
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, float weight) : base(width, height)
            {
                Weight = weight;
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
                if (source is LayoutParams linear)
                {
                    Weight = linear.Weight;
                    Gravity = linear.Gravity;
                }
            }

            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                var a = (AttributeSet)attrs;
                Weight = a.GetFloat("layout_weight", 0f);
                Gravity = a.GetGravity("layout_gravity", (GravityFlags)(-1));
            }

            public float Weight { get; set; }

            public GravityFlags Gravity { get; set; } = (GravityFlags)(-1);
        }
    }

    /// <summary>
    /// Only these verbs are handled. Android's RelativeLayout also has sibling edge and baseline
    /// alignment and start-of and end-of rules. Those use the other indices, which stay 0 here and
    /// have no effect.
    /// </summary>
    public enum LayoutRules
    {
        LeftOf = 0,
        RightOf = 1,
        Above = 2,
        Below = 3,
        AlignParentLeft = 9,
        AlignParentTop = 10,
        AlignParentRight = 11,
        AlignParentBottom = 12,
        CenterInParent = 13,
        CenterHorizontal = 14,
        CenterVertical = 15,
        AlignParentStart = 20,
        AlignParentEnd = 21
    }

    /// <summary>
    /// Places each child by its rules: against the parent's edges or centre, or beside a sibling
    /// (LeftOf, RightOf, Above, Below); without rules at the top-left.
    /// </summary>
    public class RelativeLayout : ViewGroup
    {
        private readonly Dictionary<View, int[]> frames = new Dictionary<View, int[]>();
        private readonly HashSet<View> positioning = new HashSet<View>();

        public RelativeLayout(Context context) : base(context)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected RelativeLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs)
        {
            return new LayoutParams(Context, attrs);
        }

        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p)
        {
            return new LayoutParams(p);
        }

        protected override bool CheckLayoutParams(ViewGroup.LayoutParams p)
        {
            return p is LayoutParams;
        }

        /// <summary>
        /// Exactly: the spec's size. Otherwise the children's extent (within an AtMost size), and
        /// the children are placed again against that size.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var width = MeasureSpec.GetMode(widthMeasureSpec) == MeasureSpecMode.Unspecified ? -1 : MeasureSpec.GetSize(widthMeasureSpec);
            var height = MeasureSpec.GetMode(heightMeasureSpec) == MeasureSpecMode.Unspecified ? -1 : MeasureSpec.GetSize(heightMeasureSpec);
            PositionChildren(width, height);

            var wrapWidth = MeasureSpec.GetMode(widthMeasureSpec) != MeasureSpecMode.Exactly;
            var wrapHeight = MeasureSpec.GetMode(heightMeasureSpec) != MeasureSpecMode.Exactly;
            if (wrapWidth || wrapHeight)
            {
                if (wrapWidth)
                    width = ResolveSize(frames.Count == 0 ? PaddingLeft + PaddingRight : frames.Max(f => f.Value[2] + Margins(f.Key).RightMargin) + PaddingRight, widthMeasureSpec);
                if (wrapHeight)
                    height = ResolveSize(frames.Count == 0 ? PaddingTop + PaddingBottom : frames.Max(f => f.Value[3] + Margins(f.Key).BottomMargin) + PaddingBottom, heightMeasureSpec);
                PositionChildren(width, height);
            }
            SetMeasuredDimension(width, height);
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            foreach (var frame in frames)
            {
                if (frame.Key.Parent == this && frame.Key.Visibility != ViewStates.Gone)
                    frame.Key.Layout(frame.Value[0], frame.Value[1], frame.Value[2], frame.Value[3]);
            }
        }

        private void PositionChildren(int width, int height)
        {
            frames.Clear();
            for (var i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                if (child.Visibility != ViewStates.Gone)
                    Frame(child, width, height);
            }
        }

        private int[] Frame(View child, int width, int height)
        {
            if (frames.TryGetValue(child, out var known))
                return known;
            if (!positioning.Add(child))
                throw new InvalidOperationException("Circular dependencies cannot exist in RelativeLayout");

            var m = Margins(child);
            var rules = child.LayoutParameters is LayoutParams rl ? rl.Rules : new int[22];
            int? left = null, right = null, top = null, bottom = null;
            int[] Anchor(LayoutRules verb) => Sibling(rules[(int)verb], width, height);

            var anchor = Anchor(LayoutRules.LeftOf);
            if (anchor != null)
                right = anchor[0] - m.RightMargin;
            anchor = Anchor(LayoutRules.RightOf);
            if (anchor != null)
                left = anchor[2] + m.LeftMargin;
            if (rules[(int)LayoutRules.AlignParentLeft] != 0 || rules[(int)LayoutRules.AlignParentStart] != 0)
                left = PaddingLeft + m.LeftMargin;
            if ((rules[(int)LayoutRules.AlignParentRight] != 0 || rules[(int)LayoutRules.AlignParentEnd] != 0) && width >= 0)
                right = width - PaddingRight - m.RightMargin;

            anchor = Anchor(LayoutRules.Above);
            if (anchor != null)
                bottom = anchor[1] - m.BottomMargin;
            anchor = Anchor(LayoutRules.Below);
            if (anchor != null)
                top = anchor[3] + m.TopMargin;
            if (rules[(int)LayoutRules.AlignParentTop] != 0)
                top = PaddingTop + m.TopMargin;
            if (rules[(int)LayoutRules.AlignParentBottom] != 0 && height >= 0)
                bottom = height - PaddingBottom - m.BottomMargin;

            child.Measure(ChildSpec(left ?? PaddingLeft + m.LeftMargin, right ?? width - PaddingRight - m.RightMargin, width, child.LayoutParameters.Width),
                ChildSpec(top ?? PaddingTop + m.TopMargin, bottom ?? height - PaddingBottom - m.BottomMargin, height, child.LayoutParameters.Height));

            var centerHorizontal = rules[(int)LayoutRules.CenterInParent] != 0 || rules[(int)LayoutRules.CenterHorizontal] != 0;
            var centerVertical = rules[(int)LayoutRules.CenterInParent] != 0 || rules[(int)LayoutRules.CenterVertical] != 0;
            var (l, r) = Place(left, right, child.MeasuredWidth, centerHorizontal && width >= 0 ? (width - child.MeasuredWidth) / 2 : PaddingLeft + m.LeftMargin);
            var (t, b) = Place(top, bottom, child.MeasuredHeight, centerVertical && height >= 0 ? (height - child.MeasuredHeight) / 2 : PaddingTop + m.TopMargin);

            positioning.Remove(child);
            return frames[child] = new[] { l, t, r, b };
        }

        private int[] Sibling(int id, int width, int height)
        {
            if (id == 0)
                return null;
            for (var i = 0; i < ChildCount; i++)
            {
                var sibling = GetChildAt(i);
                // A Gone sibling counts as no anchor here. Android instead follows that sibling's
                // own rule of the same verb until it reaches a visible view.
                if (sibling.Id == id && sibling.Visibility != ViewStates.Gone)
                {
                    var frame = Frame(sibling, width, height);
                    var m = Margins(sibling);
                    return new[] { frame[0] - m.LeftMargin, frame[1] - m.TopMargin, frame[2] + m.RightMargin, frame[3] + m.BottomMargin };
                }
            }
            return null;
        }

        private static int ChildSpec(int start, int end, int size, int childSize)
        {
            if (childSize >= 0)
                return MeasureSpec.MakeMeasureSpec(childSize, MeasureSpecMode.Exactly);
            if (size < 0)
                return MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
            var available = Math.Max(0, end - start);
            return MeasureSpec.MakeMeasureSpec(available, childSize == ViewGroup.LayoutParams.MatchParent ? MeasureSpecMode.Exactly : MeasureSpecMode.AtMost);
        }

        private static (int, int) Place(int? start, int? end, int size, int defaultStart)
        {
            if (start.HasValue && end.HasValue)
                return (start.Value, end.Value);
            if (start.HasValue)
                return (start.Value, start.Value + size);
            if (end.HasValue)
                return (end.Value - size, end.Value);
            return (defaultStart, defaultStart + size);
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
                if (source is LayoutParams relative)
                    Rules = (int[])relative.Rules.Clone();
            }

            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                var a = (AttributeSet)attrs;
                foreach (var (name, verb) in new[]
                {
                    ("layout_alignParentLeft", LayoutRules.AlignParentLeft), ("layout_alignParentTop", LayoutRules.AlignParentTop),
                    ("layout_alignParentRight", LayoutRules.AlignParentRight), ("layout_alignParentBottom", LayoutRules.AlignParentBottom),
                    ("layout_alignParentStart", LayoutRules.AlignParentStart), ("layout_alignParentEnd", LayoutRules.AlignParentEnd),
                    ("layout_centerInParent", LayoutRules.CenterInParent), ("layout_centerHorizontal", LayoutRules.CenterHorizontal),
                    ("layout_centerVertical", LayoutRules.CenterVertical)
                })
                {
                    if (a.GetBool(name, false))
                        AddRule(verb);
                }
                foreach (var (name, verb) in new[]
                {
                    ("layout_above", LayoutRules.Above), ("layout_below", LayoutRules.Below),
                    ("layout_toLeftOf", LayoutRules.LeftOf), ("layout_toRightOf", LayoutRules.RightOf)
                })
                {
                    if (a.Has(name))
                        AddRule(verb, a.GetId(name));
                }
            }

            /// <summary>
            /// The subject of each rule: a sibling id, -1 for a rule that is on, 0 when unset.
            /// </summary>
            internal int[] Rules { get; private set; } = new int[22];

            public void AddRule(LayoutRules verb)
            {
                Rules[(int)verb] = -1;
            }

            public void AddRule(LayoutRules verb, int subject)
            {
                Rules[(int)verb] = subject;
            }
        }
    }

    /// <summary>
    /// A frame whose content may be taller than itself; ScrollY moves the content, kept within
    /// the content's height.
    /// </summary>
    public class ScrollView : FrameLayout
    {
        private ValueAnimator smoothScroll;
        private long lastScroll;

        /// <summary>
        /// A second child is accepted here, and no drag or fling scrolls the content. Android's
        /// ScrollView throws when a second direct child is added, and it scrolls by intercepting
        /// vertical drags.
        /// </summary>
        public ScrollView(Context context) : base(context)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            FillViewport = attrs is AttributeSet a && a.GetBool("fillViewport", false);
        }

        public ScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            FillViewport = attrs is AttributeSet a && a.GetBool("fillViewport", false);
        }

        public ScrollView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            FillViewport = attrs is AttributeSet a && a.GetBool("fillViewport", false);
        }

        public bool FillViewport { get; set; }

        protected override void MeasureChildWithMargins(View child, int parentWidthMeasureSpec, int widthUsed, int parentHeightMeasureSpec, int heightUsed)
        {
            var lp = child.LayoutParameters;
            child.Measure(GetChildMeasureSpec(parentWidthMeasureSpec, PaddingLeft + PaddingRight + HorizontalMargins(child) + widthUsed, lp.Width),
                MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            if (!FillViewport || MeasureSpec.GetMode(heightMeasureSpec) == MeasureSpecMode.Unspecified || ChildCount == 0)
                return;
            var child = GetChildAt(0);
            var height = MeasuredHeight - PaddingTop - PaddingBottom - VerticalMargins(child);
            if (child.MeasuredHeight < height)
            {
                child.Measure(MeasureSpec.MakeMeasureSpec(child.MeasuredWidth, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));
            }
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);
            ScrollTo(ScrollX, ScrollY);
        }

        /// <summary>
        /// Kept between 0 and the content height less the visible height.
        /// </summary>
        public override void ScrollTo(int x, int y)
        {
            if (ChildCount == 0)
                return;
            var child = GetChildAt(0);
            var maxY = Math.Max(0, child.Height + VerticalMargins(child) - (Height - PaddingTop - PaddingBottom));
            // Only y is clamped here. Android's ScrollView also clamps x, against the child's
            // width.
            base.ScrollTo(x, Math.Max(0, Math.Min(y, maxY)));
        }

        /// <summary>
        /// Scrolls over 250 ms, or at once when the last scroll was less than 250 ms ago.
        /// </summary>
        public void SmoothScrollTo(int x, int y)
        {
            smoothScroll?.Cancel();
            smoothScroll = null;
            var now = SystemClock.UptimeMillis();
            if (now - lastScroll > 250 && y != ScrollY)
            {
                smoothScroll = ValueAnimator.OfInt(ScrollY, y);
                smoothScroll.SetDuration(250);
                smoothScroll.SetInterpolator(new Views.Animations.DecelerateInterpolator());
                smoothScroll.Update += (sender, args) => ScrollTo(x, (int)args.Animation.AnimatedValue);
                smoothScroll.Start();
            }
            else
            {
                ScrollTo(x, y);
            }
            lastScroll = now;
        }
    }
}
