using System;

namespace Stingray.Utils.API
{
    /// <summary>
    /// A timer whose Elapsed event fires on a background thread, not on the caller's thread.
    /// </summary>
    public interface ITimer
    {
        event EventHandler Elapsed;

        TimeSpan Interval { get; set; }

        bool IsRunning();

        /// <summary>
        /// Fires Elapsed once after Interval, or every Interval when repeat is true.
        /// Starting a running timer restarts it.
        /// </summary>
        void Start(bool repeat);

        void Stop();
    }
}
