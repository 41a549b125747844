/*
 * Implements both thread queues on one object that runs everything on the caller's thread. Call
 * and Post run the action before returning, while PostDelayed only stores it until a test calls
 * RunDelayed. Code under test therefore runs synchronously, and delayed work such as a debounced
 * save runs exactly when the test chooses.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cyrodor.Threading.Core;

namespace MeldaVex.Tests
{
    /// <summary>
    /// Both queues in one: posted actions run at once on the posting thread, delayed ones wait
    /// for RunDelayed.
    /// </summary>
    sealed class TestThreads : IThreads, IUIThreadQueue, IWorkerThreadQueue
    {
        private readonly List<Action> delayed = new List<Action>();

        public IUIThreadQueue Ui => this;

        public IWorkerThreadQueue Worker => this;

        public int ThreadId => Thread.CurrentThread.ManagedThreadId;

        public void Call(Action action) => action();

        public void Cancel(Action action)
        {
            // Removal uses delegate equality, so the caller must pass the same or an equal
            // delegate; every matching entry is removed.
            lock (delayed) delayed.RemoveAll(a => a == action);
        }

        /// <summary>
        /// Always true, so code that checks the thread before posting runs inline.
        /// </summary>
        public bool IsOnSameThread() => true;

        public void Post(Action action) => action();

        /// <summary>
        /// The delay is ignored: the action waits for RunDelayed whatever delayInMs is.
        /// </summary>
        public void PostDelayed(Action action, long delayInMs)
        {
            lock (delayed) delayed.Add(action);
        }

        public void Quit()
        {
        }

        public void RunDelayed()
        {
            Action[] due;
            lock (delayed)
            {
                // Copying and clearing under the lock lets an action post new delayed work while
                // the copy runs; that new work waits for the next RunDelayed.
                due = delayed.ToArray();
                delayed.Clear();
            }
            foreach (Action action in due) action();
        }
    }
}
