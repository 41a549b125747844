/*
 * Bit flags for loading options; None sets no flags.
 */
using System;

namespace Kml.Utilities
{
    [Flags]
    public enum LoadOptions
    {
        None = 0,
        SetLineInfo = 1
    }
}
