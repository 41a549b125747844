/*
 * Wraps a value with a change flag that only Set with a different value raises, and only Reset
 * clears.
 */
using System.Collections.Generic;

namespace Kml.Utilities
{
    public class DirtyProperty<T> : IDirtyable
    {
        public bool IsDirty { get; private set; }

        public T Value
        {
            get { return value; }
        }

        public DirtyProperty(T initialValue)
        {
            value = initialValue;
        }

        public void Reset()
        {
            IsDirty = false;
        }

        public void Set(T v)
        {
            // Example: created with -1, Set(-1) stays clean, Set(3) marks it dirty, and Reset
            // clears the flag while the value stays 3.
            if (EqualityComparer<T>.Default.Equals(v, value))
            {
                return;
            }

            value = v;
            IsDirty = true;
        }

        public override string ToString()
        {
            // The default value prints as empty, so 0, false or null give "".
            return Equals(Value, default(T)) == false ? Value.ToString() : string.Empty;
        }

        public static implicit operator T(DirtyProperty<T> v)
        {
            return v.Value;
        }

        private T value;
    }
}
