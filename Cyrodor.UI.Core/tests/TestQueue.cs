using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Cyrodor.Threading.Core;

namespace Cyrodor.UI.Core.Tests
{
    /// <summary>
    /// A UI queue run by the test itself: Call runs at once, posted actions wait until the test
    /// pumps the queue and their delay is over.
    /// </summary>
    sealed class TestQueue : IUIThreadQueue, IThreads
    {
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private readonly List<KeyValuePair<long, Action>> pending = new List<KeyValuePair<long, Action>>();

        public int ThreadId => Thread.CurrentThread.ManagedThreadId;

        public IUIThreadQueue Ui => this;

        public IWorkerThreadQueue Worker => null;

        public void Call(Action action) => action();

        public void Cancel(Action action)
        {
            lock (pending) pending.RemoveAll(entry => entry.Value == action);
        }

        public bool IsOnSameThread() => true;

        public void Post(Action action) => PostDelayed(action, 0);

        public void PostDelayed(Action action, long delayInMs)
        {
            lock (pending) pending.Add(new KeyValuePair<long, Action>(clock.ElapsedMilliseconds + delayInMs, action));
        }

        public void Quit()
        {
        }

        /// <summary>
        /// Runs the actions due now, not those they post.
        /// </summary>
        public void RunDue()
        {
            List<KeyValuePair<long, Action>> due;
            lock (pending)
            {
                due = pending.Where(entry => entry.Key <= clock.ElapsedMilliseconds).ToList();
                pending.RemoveAll(due.Contains);
            }
            foreach (var entry in due) entry.Value();
        }

        /// <summary>
        /// Runs due actions until done is true, for 2 seconds at most.
        /// </summary>
        public bool Pump(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < 2000)
            {
                RunDue();
                Thread.Sleep(1);
            }
            return done();
        }
    }
}
