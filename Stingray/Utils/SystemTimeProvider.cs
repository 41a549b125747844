using System;
using Stingray.Utils.API;

namespace Stingray.Utils
{
    /// <summary>
    /// The default ISystemTimeProvider: the machine's clock.
    /// </summary>
    internal sealed class SystemTimeProvider : ISystemTimeProvider
    {
        public DateTime Now()
        {
            return DateTime.Now;
        }

        public DateTime UtcNow()
        {
            return DateTime.UtcNow;
        }
    }
}
