using System;
using Stingray.Utils.API;

namespace Stingray.Utils
{
    /// <summary>
    /// The default ITimer, on a System.Threading.Timer; Elapsed runs on a thread-pool thread.
    /// </summary>
    internal sealed class StingrayTimer : ITimer
    {
        public event EventHandler Elapsed;

        public TimeSpan Interval { get; set; }

        public bool IsRunning()
        {
            lock (sync)
            {
                return timer != null;
            }
        }

        public void Start(bool repeat)
        {
            lock (sync)
            {
                StopTimer();
                isRepeating = repeat;
                timer = new System.Threading.Timer(OnTick, generation, Interval, repeat ? Interval : System.Threading.Timeout.InfiniteTimeSpan);
            }
        }

        public void Stop()
        {
            lock (sync)
            {
                StopTimer();
            }
        }

        private void OnTick(object state)
        {
            lock (sync)
            {
                // A tick already queued when the timer was stopped or restarted is dropped.
                if (timer == null || (int)state != generation)
                {
                    return;
                }

                if (!isRepeating)
                {
                    StopTimer();
                }
            }

            EventHandler handler = Elapsed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void StopTimer()
        {
            // A new generation makes the ticks of the old timer stale.
            generation++;
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
        }

        private readonly object sync = new object();
        private int generation;
        private bool isRepeating;
        private System.Threading.Timer timer;
    }
}
