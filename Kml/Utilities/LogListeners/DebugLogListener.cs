/*
 * A listener whose Write throws PlatformNotSupportedException and whose WriteLine has an empty
 * body, so lines routed here print nothing.
 */
using System;

namespace Kml.Utilities.LogListeners
{
    public class DebugLogListener : IKmlLogListener
    {
        public void Write(string text)
        {
            throw new PlatformNotSupportedException("Not supported for portable libraries. Use WriteLine().");
        }

        public void WriteLine(string text)
        {
        }
    }
}
