/*
 * A static front for logging that hands every call to the listeners registered in
 * KmlLoggerFactory.
 */
using Kml.Utilities.LogListeners;

namespace Kml.Utilities {
    public static class KmlLogger
    {
        public static void Write(string text)
        {
            KmlLoggerFactory.Write(text);
        }

        public static void WriteLine(string text)
        {
            KmlLoggerFactory.WriteLine(text);
        }
    }
}
