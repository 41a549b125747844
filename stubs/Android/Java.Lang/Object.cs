// Stand-in for the Android platform (not Mono.Android): the Java.Lang base types the code uses.
using System;
using Android.Runtime;

namespace Java.Lang
{
    /// <summary>
    /// Base of every stand-in platform object; there is no Java peer, so Dispose only runs the
    /// Dispose(bool) chain.
    /// </summary>
    public class Object : IJavaObject
    {
        public Object()
        {
        }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
        }

        public Class Class
        {
            get { return new Class(GetType()); }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public static explicit operator int(Object value)
        {
            return Convert.ToInt32(((BoxedValue)value).Value);
        }

        public static explicit operator float(Object value)
        {
            return Convert.ToSingle(((BoxedValue)value).Value);
        }
    }

    /// <summary>
    /// A Java.Lang.Object holding a boxed number, as ValueAnimator.AnimatedValue returns.
    /// </summary>
    internal sealed class BoxedValue : Object
    {
        public readonly object Value;

        public BoxedValue(object value)
        {
            Value = value;
        }

        public override string ToString()
        {
            return Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public sealed class Class : Object
    {
        private readonly Type type;

        internal Class(Type type)
        {
            this.type = type;
        }

        public string Name
        {
            get { return type.FullName; }
        }
    }

    public sealed class Boolean : Object
    {
        public Boolean(bool value)
        {
            Value = value;
        }

        internal bool Value { get; }
    }

    public class ClassCastException : System.Exception
    {
        public ClassCastException(string message) : base(message)
        {
        }
    }

    public interface IRunnable : IJavaObject
    {
        void Run();
    }

    public sealed class Runnable : Object, IRunnable
    {
        private readonly Action handler;

        public Runnable(Action handler)
        {
            this.handler = handler;
        }

        public void Run()
        {
            handler();
        }
    }
}
