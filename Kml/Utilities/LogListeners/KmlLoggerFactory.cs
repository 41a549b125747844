/*
 * Keeps at most one listener per concrete type and fans each log call out to all of them; a
 * DebugLogListener is registered once, when the class is first used.
 */
using System;
using System.Collections.Generic;

namespace Kml.Utilities.LogListeners
{
    public class KmlLoggerFactory
    {
        private static readonly Dictionary<Type,IKmlLogListener> Listeners;

        static KmlLoggerFactory()
        {
            Listeners = new Dictionary<Type, IKmlLogListener>();
            Register(new DebugLogListener());
        }

        public static void Clear()
        {
            // Also removes the default listener.
            Listeners.Clear();
        }

        public static void Register(IKmlLogListener listener)
        {
            // Keyed by the listener's runtime type, so registering a second instance of the same
            // type throws ArgumentException; unregister that type first.
            Listeners.Add(listener.GetType(), listener);
        }

        public static void Unregister(Type listenerType)
        {
            // Removing a type that is not registered does nothing.
            Listeners.Remove(listenerType);
        }

        internal static void Write(string text)
        {
            foreach (var pair in Listeners)
            {
                pair.Value.Write(text);
            }
        }

        internal static void WriteLine(string text)
        {
            foreach (var pair in Listeners)
            {
                pair.Value.WriteLine(text);
            }
        }
    }
}
