/*
 * A ScrollView that holds one FrameLayout, built in every constructor, and sends the children it
 * is given into that frame. ScaleTo starts an AnimatorSet that animates ViewToScale's scaleY and
 * the scroll position together. Each scale frame comes back to OnAnimationUpdate, which stores
 * CurrentScale and tells the registered listeners. Each scroll frame passes through a
 * ScrollAnimator that sets ScrollOffset. OnLayout and ScrollOffset size the frame from
 * CurrentScale, so the scrollable range follows the scaled content. When the set ends,
 * OnAnimationEnd detaches this run's listeners and requests a new layout.
 */
using Android.Animation;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Cyrodor.UI.Android.API.Component;
using Cyrodor.UI.Android.API.Utils;
using Cyrodor.UI.Core;
using Cyrodor.UI.Core.Component;
using Cyrodor.UI.Core.Utils;
using System;
using System.Collections.Generic;
using Boolean = Java.Lang.Boolean;
using Math = System.Math;

namespace Cyrodor.UI.Android.API.Component
{
    public class StingrayScalingScrollView : global::Android.Widget.ScrollView, IStingrayVisibility, ValueAnimator.IAnimatorUpdateListener, Animator.IAnimatorListener
    {
        /// <summary>
        /// The set that plays the scale and scroll animators together; this view listens to it for
        /// its end.
        /// </summary>
        private AnimatorSet animationSynchroniser;
        private FrameLayout contentView;

        private ScrollAnimator scrollAnimator;
        private ObjectAnimator verticalScaleAnimation;
        private ValueAnimator verticalScrollAnimation;

        public StingrayScalingScrollView(Context context) : base(context)
        {
            CreateContentView();
        }

        public StingrayScalingScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            CreateContentView();
        }

        public StingrayScalingScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
            defStyleAttr)
        {
            CreateContentView();
        }

        public StingrayScalingScrollView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) :
            base(context, attrs, defStyleAttr, defStyleRes)
        {
            CreateContentView();
        }

        /// <summary>
        /// Each listener is told the new scale and the animation duration on every scale frame.
        /// </summary>
        public List<IOnScaleAnimationUpdateListener> ScaleUpdateListeners { get; set; } =
            new List<IOnScaleAnimationUpdateListener>();

        /// <summary>
        /// Scale last reported by the scale animation, starting at 1; OnLayout and ScrollOffset use
        /// it to size the frame.
        /// </summary>
        public float CurrentScale { get; set; } = 1f;

        public int ScrollOffset
        {
            get => ScrollY;
            set
            {
                // The frame is laid out again before scrolling so the target offset is reachable.
                // Its top is at TopInset and its bottom is at the larger of the measured height
                // and Height divided by the scale, plus twice TopInset. Height 1000 at scale 0.5
                // puts the bottom at 2000 or more.
                contentView.Layout(0, TopInset, contentView.MeasuredWidth, Math.Max(contentView.MeasuredHeight, (int)(Height / CurrentScale)) + 2 * TopInset);
                SmoothScrollTo(0, value);
            }
        }

        public int TopInset { get; set; }

        public View ViewToScale { get; private set; }

        public Visibility VisibilityState
        {
            get => AndroidVisibility.GetViewVisibility(this);
            set => AndroidVisibility.ApplyVisibilityToView(value, this);
        }

        public void AddScaleAnimationUpdateListener(IOnScaleAnimationUpdateListener listener)
        {
            ScaleUpdateListeners.Add(listener);
        }

        /// <summary>
        /// This overload does not set ViewToScale; only the overload with layout params does.
        /// </summary>
        public override void AddView(View child)
        {
            contentView.AddView(child);
        }

        /// <summary>
        /// The child becomes ViewToScale, with its pivot at the top-left corner, so scaling shrinks
        /// or grows it toward its top edge.
        /// </summary>
        public override void AddView(View child, ViewGroup.LayoutParams @params)
        {
            ViewToScale = child;
            ViewToScale.PivotX = 0f;
            ViewToScale.PivotY = 0f;
            contentView.AddView(child, @params);
        }

        public void OnAnimationCancel(Animator animation)
        {
        }

        /// <summary>
        /// Runs once the set finishes, including after a cancel from ScaleTo; it still sees that
        /// run's animators because the new ones are assigned only after the cancel. RequestLayout
        /// lets OnLayout size the frame with the final CurrentScale.
        /// </summary>
        public void OnAnimationEnd(Animator animation)
        {
            verticalScaleAnimation.RemoveAllUpdateListeners();
            animationSynchroniser.RemoveListener(this);
            verticalScrollAnimation.RemoveUpdateListener(scrollAnimator);
            scrollAnimator.Dispose();
            RequestLayout();
        }

        public void OnAnimationRepeat(Animator animation)
        {
        }

        public void OnAnimationStart(Animator animation)
        {
        }

        /// <summary>
        /// Only the scale animator has this view as an update listener, so AnimatedValue is always
        /// the float scaleY.
        /// </summary>
        public void OnAnimationUpdate(ValueAnimator animation)
        {
            CurrentScale = (float)animation.AnimatedValue;
            foreach (var listener in ScaleUpdateListeners)
            {
                listener.OnScaleAnimationUpdate(CurrentScale, animation.Duration);
            }
        }

        public void RemoveAllScaleAnimationUpdateListeners()
        {
            ScaleUpdateListeners.Clear();
        }

        /// <summary>
        /// ViewToScale must already be set through the AddView overload with layout params. The
        /// scroll moves up by the height lost from CurrentScale, never below zero: height 1000
        /// scaled from 1 to 0.8 scrolls up by 200. A scale still running is cancelled first, so
        /// its end cleans up its own animators.
        /// </summary>
        public void ScaleTo(float scaleFactor, int duration)
        {
            animationSynchroniser?.Cancel();
            // Growing makes this negative, so the scroll target moves down: height 1000 scaled
            // from 0.8 to 1 gives -200 and a target of ScrollY plus 200.
            var lostHeight = ViewToScale.Height * (CurrentScale - scaleFactor);
            scrollAnimator = new ScrollAnimator(this);
            verticalScrollAnimation = ValueAnimator.OfInt(ScrollY, Math.Max(0, (int)(ScrollY - lostHeight)));

            // With only an end value given, the animation starts from the view's current scaleY.
            verticalScaleAnimation = ObjectAnimator.OfFloat(ViewToScale, "scaleY", scaleFactor);
            verticalScaleAnimation.AddUpdateListener(this);
            verticalScrollAnimation.AddUpdateListener(scrollAnimator);

            animationSynchroniser = new AnimatorSet();
            animationSynchroniser.AddListener(this);
            animationSynchroniser.PlayTogether(verticalScaleAnimation, verticalScrollAnimation);
            // The interpolator and duration set on the AnimatorSet apply to both child animators,
            // which keeps them in step.
            animationSynchroniser.SetInterpolator(new global::Android.Views.Animations.DecelerateInterpolator());
            animationSynchroniser.SetDuration(duration);
            animationSynchroniser.Start();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                verticalScaleAnimation?.Dispose();
                verticalScrollAnimation?.Dispose();
                animationSynchroniser?.Dispose();

                RemoveAllScaleAnimationUpdateListeners();
                contentView.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            // The screen height in dp is turned into pixels. When it exceeds the frame's height,
            // the view scrolls back to the top.
            if (newConfig.ScreenHeightDp * Resources.DisplayMetrics.Density > contentView.Height)
            {
                SmoothScrollTo(0, 0);
            }
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);
            // After the base layout, the frame's top goes to TopInset. Its bottom goes to the
            // larger of the scaled content height plus twice TopInset and the view's Height. For
            // example, content 1500 at scale 0.8 with TopInset 20 gives 1240, above a Height of
            // 1000.
            contentView.Layout(0, TopInset, contentView.MeasuredWidth,
                Math.Max((int)(contentView.MeasuredHeight * CurrentScale) + 2 * TopInset, Height));
        }

        private void CreateContentView()
        {
            // Guard so the frame is created and added only once per view.
            if (contentView != null)
            {
                return;
            }

            contentView = new FrameLayout(Context);
            ViewGroup.LayoutParams layoutParams =
                new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            contentView.LayoutParameters = layoutParams;
            // The frame goes in through the base AddView: the single-argument override forwards to
            // the frame, which would then hold itself instead of the scroll view holding it.
            base.AddView(contentView);
        }
    }

    /// <summary>
    /// Update listener backed by a Java object that forwards each integer frame of the scroll
    /// animation to ScrollOffset. So every frame first re-lays out the frame and then
    /// smooth-scrolls. Dispose drops its reference to the view.
    /// </summary>
    internal class ScrollAnimator : Java.Lang.Object, ValueAnimator.IAnimatorUpdateListener
    {
        private StingrayScalingScrollView viewToAnimateScroll;

        public ScrollAnimator(StingrayScalingScrollView scrollView)
        {
            viewToAnimateScroll = scrollView;
        }

        public void OnAnimationUpdate(ValueAnimator animation)
        {
            viewToAnimateScroll.ScrollOffset = (int)animation.AnimatedValue;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                viewToAnimateScroll = null;
            }

            base.Dispose(disposing);
        }
    }
}
