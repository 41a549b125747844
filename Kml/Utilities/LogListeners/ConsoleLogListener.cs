/*
 * A listener whose Write throws PlatformNotSupportedException and whose WriteLine has an empty
 * body, so it produces no output.
 */
using System;

namespace Kml.Utilities.LogListeners
{
    public class ConsoleLogListener : IKmlLogListener
    {
        public void Write(string text)
        {
            throw new PlatformNotSupportedException("not supported by portable libraries.");
        }

        public void WriteLine(string text)
        {
        }
    }
}
