/*
 * Throws an exception of a chosen type when a condition is false, and returns quietly when it is
 * true.
 */
using System;

namespace Kml.Utilities {
    public static class KmlDebug
    {
        public static void AssertThrow<T>(bool result, string message) where T : Exception
        {
            if (result)
            {
                return;
            }
            Exception exception;
            try
            {
                // T needs a constructor taking one string; if creating it fails, a plain Exception
                // with the same message is thrown instead.
                exception = (Exception) Activator.CreateInstance(typeof (T), new object[] {message});
            }
            catch (Exception)
            {
                throw new Exception(message);
            }
            throw exception;
        }
    }
}
