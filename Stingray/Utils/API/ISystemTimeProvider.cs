using System;

namespace Stingray.Utils.API
{
    /// <summary>
    /// The device clock, behind an interface so that tests can set the time.
    /// </summary>
    public interface ISystemTimeProvider
    {
        /// <summary>
        /// The current local time.
        /// </summary>
        DateTime Now();

        /// <summary>
        /// The current UTC time.
        /// </summary>
        DateTime UtcNow();
    }
}
