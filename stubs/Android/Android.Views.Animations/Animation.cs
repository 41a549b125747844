// Stand-in for the Android platform (not Mono.Android): view animations driven by the looper's frames, and interpolators.
using System;
using System.Xml.Linq;
using Android.Animation;
using Android.Content;
using Android.Content.Res;
using Android.OS;

namespace Android.Views.Animations
{
    public interface IInterpolator : ITimeInterpolator
    {
    }

    public class DecelerateInterpolator : Java.Lang.Object, IInterpolator
    {
        public float GetInterpolation(float input)
        {
            return 1f - (1f - input) * (1f - input);
        }
    }

    public class Transformation : Java.Lang.Object
    {
    }

    /// <summary>
    /// A view animation: from StartAnimation on, each frame calls ApplyTransformation with the
    /// interpolated time (accelerate-decelerate by default), then AnimationEnd at the end.
    /// </summary>
    public abstract class Animation : Java.Lang.Object
    {
        private readonly Func<long, bool> frameCallback;
        private AnimationHandler animationHandler;
        private View view;
        private long startTime;

        protected Animation()
        {
            frameCallback = DoFrame;
        }

        public long Duration { get; set; }

        public IInterpolator Interpolator { get; set; }

        public event EventHandler<AnimationEndEventArgs> AnimationEnd;

        public virtual bool WillChangeBounds()
        {
            return false;
        }

        protected virtual void ApplyTransformation(float interpolatedTime, Transformation t)
        {
        }

        internal void Start(View target)
        {
            view = target;
            startTime = SystemClock.UptimeMillis();
            animationHandler = AnimationHandler.ForCurrentThread();
            animationHandler.Add(frameCallback);
        }

        internal void Cancel()
        {
            animationHandler?.Remove(frameCallback);
            if (view != null && view.Animation == this)
                view.Animation = null;
        }

        private bool DoFrame(long now)
        {
            var fraction = Duration <= 0 ? 1f : Math.Min(1f, (now - startTime) / (float)Duration);
            var interpolated = Interpolator != null ? Interpolator.GetInterpolation(fraction) : (float)(Math.Cos((fraction + 1) * Math.PI) / 2 + 0.5);
            ApplyTransformation(interpolated, new Transformation());
            if (fraction < 1f)
                return true;
            if (view.Animation == this)
                view.Animation = null;
            AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this));
            return false;
        }

        public class AnimationEndEventArgs : EventArgs
        {
            public AnimationEndEventArgs(Animation animation)
            {
                Animation = animation;
            }

            public Animation Animation { get; }
        }

        /// <summary>
        /// An animation loaded from Resources/anim: its duration and, for an &lt;alpha&gt; root,
        /// the alpha it gives the view.
        /// </summary>
        internal sealed class Loaded : Animation
        {
            public float? FromAlpha;
            public float? ToAlpha;

            protected override void ApplyTransformation(float interpolatedTime, Transformation t)
            {
                if (FromAlpha.HasValue && ToAlpha.HasValue)
                    view.Alpha = FromAlpha.Value + (ToAlpha.Value - FromAlpha.Value) * interpolatedTime;
            }
        }
    }

    public static class AnimationUtils
    {
        private static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

        public static Animation LoadAnimation(Context context, int id)
        {
            var root = XDocument.Load(ResourceTable.GetFile("Animation", id)).Root;
            // Only the root's duration and, for an <alpha> root, its from and to values are read;
            // set, scale, translate and rotate roots, child animations, interpolator and
            // startOffset are ignored, so such an animation changes nothing here.
            return new Animation.Loaded
            {
                Duration = (long?)root.Attribute(android + "duration") ?? 0,
                FromAlpha = root.Name.LocalName == "alpha" ? (float?)root.Attribute(android + "fromAlpha") : null,
                ToAlpha = root.Name.LocalName == "alpha" ? (float?)root.Attribute(android + "toAlpha") : null
            };
        }
    }
}
