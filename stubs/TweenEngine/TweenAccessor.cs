// Stand-in for the tween library (TweenEngine, the maker's fork of the Universal Tween Engine),
// which no registry serves: only what the app calls.

namespace TweenEngine
{
    /// <summary>
    /// Untyped face of an accessor, so accessors for any target type can be registered by Type.
    /// </summary>
    public abstract class TweenAccessor
    {
        internal abstract int GetTargetValues(object target, int tweenType, float[] returnValues);

        internal abstract void SetTargetValues(object target, int tweenType, float[] newValues);
    }

    /// <summary>
    /// Reads and writes the animated values of one kind of target; tweenType tells which values.
    /// </summary>
    public abstract class TweenAccessor<T> : TweenAccessor
    {
        /// <summary>
        /// Writes the current values into returnValues and returns how many there are.
        /// </summary>
        public abstract int GetValues(T target, int tweenType, float[] returnValues);

        public abstract void SetValues(T target, int tweenType, float[] newValues);

        internal override int GetTargetValues(object target, int tweenType, float[] returnValues)
        {
            return GetValues((T)target, tweenType, returnValues);
        }

        internal override void SetTargetValues(object target, int tweenType, float[] newValues)
        {
            SetValues((T)target, tweenType, newValues);
        }
    }
}
