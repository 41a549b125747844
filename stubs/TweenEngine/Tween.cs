// Stand-in for the tween library (TweenEngine, the maker's fork of the Universal Tween Engine),
// which no registry serves: only what the app calls.

using System;
using System.Collections.Generic;

namespace TweenEngine
{
    /// <summary>
    /// Moves some values of a target, through the accessor registered for its type, from where
    /// they are when the tween starts to the given target values. A tween system calls Update each
    /// frame.
    /// </summary>
    public class Tween
    {
        /// <summary>
        /// Most values one tween animates at once, as in the library.
        /// </summary>
        private const int COMBINED_VALUES_LIMIT = 3;

        private static readonly Dictionary<Type, TweenAccessor> accessors = new Dictionary<Type, TweenAccessor>();

        private readonly object target;
        private readonly int tweenType;
        private readonly float duration;
        private readonly float[] startValues = new float[COMBINED_VALUES_LIMIT];
        private readonly float[] currentValues = new float[COMBINED_VALUES_LIMIT];
        private float[] targetValues = new float[0];
        private float delay;
        private TweenEquation equation = Equations.Quad.INOUT;
        private TweenCallback callback;
        private TweenAccessor accessor;
        private int valueCount;
        private float elapsed;
        private bool isStarted;
        private bool isFinished;
        private bool isKilled;

        private Tween(object target, int tweenType, float duration)
        {
            this.target = target;
            this.tweenType = tweenType;
            this.duration = duration;
        }

        /// <summary>
        /// A tween of the target's values of the given type, lasting the given seconds.
        /// </summary>
        public static Tween To(object target, int tweenType, float duration)
        {
            return new Tween(target, tweenType, duration);
        }

        /// <summary>
        /// Accessors are looked up by the target's type, then its base types, then its interfaces.
        /// </summary>
        public static void RegisterAccessor(Type someClass, TweenAccessor defaultAccessor)
        {
            accessors[someClass] = defaultAccessor;
        }

        public Tween Target(params float[] targetValues)
        {
            this.targetValues = targetValues;
            return this;
        }

        public Tween Ease(TweenEquation easeEquation)
        {
            equation = easeEquation;
            return this;
        }

        /// <summary>
        /// Seconds to wait before the values start moving; they are read when the wait ends.
        /// </summary>
        public Tween Delay(float delay)
        {
            this.delay += delay;
            return this;
        }

        public Tween SetCallback(TweenCallback callback)
        {
            this.callback = callback;
            return this;
        }

        public bool IsFinished()
        {
            return isFinished || isKilled;
        }

        /// <summary>
        /// Stops the tween where it is, without a callback.
        /// </summary>
        public void Kill()
        {
            isKilled = true;
        }

        /// <summary>
        /// Moves the tween on by the given seconds; on reaching the end it sets the target values
        /// and calls back with COMPLETE.
        /// </summary>
        public void Update(float deltaSeconds)
        {
            if (IsFinished())
            {
                return;
            }

            elapsed += deltaSeconds;
            if (elapsed < delay)
            {
                return;
            }

            if (!isStarted)
            {
                accessor = FindAccessor(target.GetType());
                valueCount = Math.Min(accessor.GetTargetValues(target, tweenType, startValues), targetValues.Length);
                isStarted = true;
            }

            var time = duration > 0 ? Math.Min(1f, (elapsed - delay) / duration) : 1f;
            var ratio = time < 1f ? equation(time) : 1f;

            for (var i = 0; i < valueCount; i++)
            {
                currentValues[i] = startValues[i] + (targetValues[i] - startValues[i]) * ratio;
            }
            accessor.SetTargetValues(target, tweenType, currentValues);

            if (time < 1f)
            {
                return;
            }

            isFinished = true;
            if (callback != null)
            {
                callback(TweenCallbackTrigger.COMPLETE);
            }
        }

        private static TweenAccessor FindAccessor(Type type)
        {
            TweenAccessor found;

            for (var current = type; current != null; current = current.BaseType)
            {
                if (accessors.TryGetValue(current, out found))
                {
                    return found;
                }
            }

            foreach (var implemented in type.GetInterfaces())
            {
                if (accessors.TryGetValue(implemented, out found))
                {
                    return found;
                }
            }

            throw new InvalidOperationException("No TweenAccessor was found for the target " + type);
        }
    }
}
