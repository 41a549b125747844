// Stand-in for the Android platform (not Mono.Android): property animators driven by the looper's clock (about 16 ms frames).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Runtime;

namespace Android.Animation
{
    public interface ITimeInterpolator : IJavaObject
    {
        float GetInterpolation(float input);
    }

    /// <summary>
    /// Calls its frame callbacks every 16 ms on one looper while any is registered.
    /// </summary>
    internal sealed class AnimationHandler
    {
        private readonly Handler handler;
        private readonly List<Func<long, bool>> callbacks = new List<Func<long, bool>>();
        private bool scheduled;

        private AnimationHandler(Looper looper)
        {
            handler = new Handler(looper);
        }

        public static AnimationHandler ForCurrentThread()
        {
            // In this stub a thread without a looper is given the main looper, whereas Android's
            // ValueAnimator.start throws when it is called on a thread that has no looper.
            var looper = Looper.MyLooper() ?? Looper.MainLooper;
            lock (looper)
            {
                return looper.Animations ?? (looper.Animations = new AnimationHandler(looper));
            }
        }

        /// <summary>
        /// The callback gets the frame time and returns false once it is done.
        /// </summary>
        public void Add(Func<long, bool> callback)
        {
            lock (callbacks)
            {
                callbacks.Add(callback);
                if (scheduled)
                    return;
                scheduled = true;
            }
            // Frames here are timed by a fixed 16 ms delay and read SystemClock.UptimeMillis,
            // whereas Android paces animation frames by the display's vsync through Choreographer.
            handler.PostDelayed(DoFrame, 16);
        }

        public void Remove(Func<long, bool> callback)
        {
            lock (callbacks)
            {
                callbacks.Remove(callback);
            }
        }

        private void DoFrame()
        {
            Func<long, bool>[] current;
            lock (callbacks)
            {
                current = callbacks.ToArray();
            }
            var now = SystemClock.UptimeMillis();
            foreach (var callback in current)
            {
                bool registered;
                lock (callbacks)
                {
                    registered = callbacks.Contains(callback);
                }
                if (registered && !callback(now))
                    Remove(callback);
            }
            lock (callbacks)
            {
                scheduled = callbacks.Count > 0;
                if (!scheduled)
                    return;
            }
            handler.PostDelayed(DoFrame, 16);
        }
    }

    public abstract class Animator : Java.Lang.Object
    {
        private List<IAnimatorListener> listeners = new List<IAnimatorListener>();

        public virtual long StartDelay { get; set; }

        public abstract long Duration { get; }

        public abstract Animator SetDuration(long duration);

        public abstract void SetInterpolator(ITimeInterpolator value);

        public abstract void Start();

        public abstract void Cancel();

        public abstract void Pause();

        public abstract void Resume();

        public void AddListener(IAnimatorListener l)
        {
            listeners.Add(l);
        }

        public void RemoveListener(IAnimatorListener l)
        {
            listeners.Remove(l);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        internal void NotifyStart()
        {
            foreach (var l in listeners.ToArray())
                l.OnAnimationStart(this);
        }

        /// <summary>
        /// A listener removed by an earlier callback of the same round is not called.
        /// </summary>
        internal void NotifyEnd()
        {
            foreach (var l in listeners.ToArray())
            {
                if (listeners.Contains(l))
                    l.OnAnimationEnd(this);
            }
        }

        internal void NotifyCancel()
        {
            foreach (var l in listeners.ToArray())
                l.OnAnimationCancel(this);
        }

        public interface IAnimatorListener : IJavaObject
        {
            void OnAnimationCancel(Animator animation);

            void OnAnimationEnd(Animator animation);

            void OnAnimationRepeat(Animator animation);

            void OnAnimationStart(Animator animation);
        }
    }

    /// <summary>
    /// Animates int or float values over evenly spaced keyframes. Start sets the first value at
    /// once (when there is no start delay); frames follow on the looper of the starting thread;
    /// Cancel calls the cancel then the end listeners.
    /// </summary>
    public class ValueAnimator : Animator
    {
        private readonly List<IAnimatorUpdateListener> updateListeners = new List<IAnimatorUpdateListener>();
        private readonly List<EventHandler<AnimatorUpdateEventArgs>> updateHandlers = new List<EventHandler<AnimatorUpdateEventArgs>>();
        private readonly Func<long, bool> frameCallback;
        private AnimationHandler animationHandler;
        private float[] values;
        private bool isInt;
        private long duration = 300;
        private ITimeInterpolator interpolator;
        private long startTime;
        private long pauseTime;
        private bool started;
        private bool running;
        private bool paused;

        public ValueAnimator()
        {
            frameCallback = DoFrame;
        }

        public static ValueAnimator OfInt(params int[] values)
        {
            var animator = new ValueAnimator();
            animator.SetValues(values.Select(v => (float)v).ToArray(), true);
            return animator;
        }

        public static ValueAnimator OfFloat(params float[] values)
        {
            var animator = new ValueAnimator();
            animator.SetValues(values, false);
            return animator;
        }

        internal void SetValues(float[] keyframes, bool integers)
        {
            values = keyframes.Length == 1 ? new[] { 0f, keyframes[0] } : keyframes;
            isInt = integers;
            AnimatedFraction = 0;
        }

        internal float[] Values
        {
            get { return values; }
        }

        public override long Duration
        {
            get { return duration; }
        }

        internal float AnimatedFraction { get; private set; }

        /// <summary>
        /// The current value, boxed: cast it with (int) or (float).
        /// </summary>
        public Java.Lang.Object AnimatedValue
        {
            get { return new Java.Lang.BoxedValue(isInt ? (object)CurrentInt() : CurrentFloat()); }
        }

        public override ValueAnimator SetDuration(long duration)
        {
            if (duration < 0)
                throw new ArgumentOutOfRangeException(nameof(duration));
            this.duration = duration;
            return this;
        }

        public override void SetInterpolator(ITimeInterpolator value)
        {
            interpolator = value;
        }

        public event EventHandler<AnimatorUpdateEventArgs> Update
        {
            add { updateHandlers.Add(value); }
            remove { updateHandlers.Remove(value); }
        }

        public void AddUpdateListener(IAnimatorUpdateListener l)
        {
            updateListeners.Add(l);
        }

        public void RemoveUpdateListener(IAnimatorUpdateListener l)
        {
            updateListeners.Remove(l);
        }

        /// <summary>
        /// Removes the listeners and the Update handlers alike.
        /// </summary>
        public void RemoveAllUpdateListeners()
        {
            updateListeners.Clear();
            updateHandlers.Clear();
        }

        public override void Start()
        {
            if (started)
                Cancel();
            started = true;
            paused = false;
            // The duration and the start delay are used as given in this stub, whereas Android
            // scales both by the system animator duration scale set in developer options.
            startTime = SystemClock.UptimeMillis() + StartDelay;
            animationHandler = AnimationHandler.ForCurrentThread();
            animationHandler.Add(frameCallback);
            if (StartDelay == 0)
            {
                running = true;
                NotifyStart();
                AnimateValue(duration == 0 ? 1f : 0f);
            }
        }

        public override void Cancel()
        {
            if (!started)
                return;
            NotifyCancel();
            EndAnimation();
        }

        public override void Pause()
        {
            if (!started || paused)
                return;
            paused = true;
            pauseTime = SystemClock.UptimeMillis();
        }

        public override void Resume()
        {
            if (!paused)
                return;
            paused = false;
            startTime += SystemClock.UptimeMillis() - pauseTime;
        }

        private bool DoFrame(long now)
        {
            if (!started)
                return false;
            if (paused || now < startTime)
                return true;
            if (!running)
            {
                running = true;
                NotifyStart();
            }
            var fraction = duration == 0 ? 1f : Math.Min(1f, (now - startTime) / (float)duration);
            AnimateValue(fraction);
            if (fraction >= 1f)
            {
                EndAnimation();
                return false;
            }
            return true;
        }

        private void EndAnimation()
        {
            animationHandler?.Remove(frameCallback);
            var wasStarted = started;
            started = false;
            running = false;
            paused = false;
            if (wasStarted)
                NotifyEnd();
        }

        internal virtual void AnimateValue(float fraction)
        {
            AnimatedFraction = interpolator != null ? interpolator.GetInterpolation(fraction) : (float)(Math.Cos((fraction + 1) * Math.PI) / 2 + 0.5);
            foreach (var l in updateListeners.ToArray())
                l.OnAnimationUpdate(this);
            if (updateHandlers.Count > 0)
            {
                var args = new AnimatorUpdateEventArgs(this);
                foreach (var handler in updateHandlers.ToArray())
                    handler(this, args);
            }
        }

        internal float CurrentFloat()
        {
            var segments = values.Length - 1;
            var position = Math.Max(0f, Math.Min(1f, AnimatedFraction)) * segments;
            var index = Math.Min((int)position, segments - 1);
            return values[index] + (position - index) * (values[index + 1] - values[index]);
        }

        private int CurrentInt()
        {
            return (int)CurrentFloat();
        }

        public class AnimatorUpdateEventArgs : EventArgs
        {
            public AnimatorUpdateEventArgs(ValueAnimator animation)
            {
                Animation = animation;
            }

            public ValueAnimator Animation { get; }
        }

        public interface IAnimatorUpdateListener : IJavaObject
        {
            void OnAnimationUpdate(ValueAnimator animation);
        }
    }

    /// <summary>
    /// Animates a float property of a view ("alpha", "x", "y", "translationX", "translationY",
    /// "scaleX", "scaleY") or a public float property of another object. One value animates from
    /// the property's current value.
    /// </summary>
    public sealed class ObjectAnimator : ValueAnimator
    {
        private Java.Lang.Object target;
        private string propertyName;
        private bool fromCurrent;

        public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values)
        {
            var animator = new ObjectAnimator { target = target, propertyName = propertyName, fromCurrent = values.Length == 1 };
            animator.SetValues(values, false);
            return animator;
        }

        public override void Start()
        {
            if (fromCurrent)
                Values[0] = Property;
            base.Start();
        }

        internal override void AnimateValue(float fraction)
        {
            base.AnimateValue(fraction);
            Property = CurrentFloat();
        }

        private float Property
        {
            get
            {
                if (target is Views.View view)
                {
                    switch (propertyName)
                    {
                        case "alpha": return view.Alpha;
                        case "x": return view.GetX();
                        case "y": return view.GetY();
                        case "translationX": return view.TranslationX;
                        case "translationY": return view.TranslationY;
                        case "scaleX": return view.ScaleX;
                        case "scaleY": return view.ScaleY;
                    }
                }
                return Convert.ToSingle(ReflectedProperty.GetValue(target));
            }
            set
            {
                if (target is Views.View view)
                {
                    switch (propertyName)
                    {
                        case "alpha": view.Alpha = value; return;
                        case "x": view.SetX(value); return;
                        case "y": view.SetY(value); return;
                        case "translationX": view.TranslationX = value; return;
                        case "translationY": view.TranslationY = value; return;
                        case "scaleX": view.ScaleX = value; return;
                        case "scaleY": view.ScaleY = value; return;
                    }
                }
                ReflectedProperty.SetValue(target, value);
            }
        }

        private System.Reflection.PropertyInfo ReflectedProperty
        {
            get { return target.GetType().GetProperty(char.ToUpperInvariant(propertyName[0]) + propertyName.Substring(1)); }
        }
    }

    /// <summary>
    /// Plays its animators together; it ends when the last of them has ended.
    /// </summary>
    public sealed class AnimatorSet : Animator
    {
        private readonly List<Animator> items = new List<Animator>();
        private readonly ChildListener childListener;
        private long duration = -1;
        private int running;

        public AnimatorSet()
        {
            childListener = new ChildListener(this);
        }

        public override long Duration
        {
            get { return duration; }
        }

        public void PlayTogether(params Animator[] items)
        {
            this.items.AddRange(items);
        }

        public override Animator SetDuration(long duration)
        {
            this.duration = duration;
            foreach (var item in items)
                item.SetDuration(duration);
            return this;
        }

        public override void SetInterpolator(ITimeInterpolator value)
        {
            foreach (var item in items)
                item.SetInterpolator(value);
        }

        public override void Start()
        {
            running = items.Count;
            NotifyStart();
            foreach (var item in items)
            {
                item.AddListener(childListener);
                item.Start();
            }
            if (items.Count == 0)
                NotifyEnd();
        }

        public override void Cancel()
        {
            if (running == 0)
                return;
            NotifyCancel();
            foreach (var item in items.ToArray())
                item.Cancel();
        }

        public override void Pause()
        {
            foreach (var item in items)
                item.Pause();
        }

        public override void Resume()
        {
            foreach (var item in items)
                item.Resume();
        }

        private sealed class ChildListener : Java.Lang.Object, IAnimatorListener
        {
            private readonly AnimatorSet set;

            public ChildListener(AnimatorSet set)
            {
                this.set = set;
            }

            public void OnAnimationCancel(Animator animation)
            {
            }

            public void OnAnimationEnd(Animator animation)
            {
                animation.RemoveListener(this);
                if (set.running > 0 && --set.running == 0)
                    set.NotifyEnd();
            }

            public void OnAnimationRepeat(Animator animation)
            {
            }

            public void OnAnimationStart(Animator animation)
            {
            }
        }
    }
}
