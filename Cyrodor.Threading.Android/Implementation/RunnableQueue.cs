/*
 * Schedules delayed actions on an Android Handler and reuses Java Runnable wrappers rather than
 * creating one per post. Each distinct action maps to one RunnableAction whose RefCount counts its
 * pending posts. Add raises that count and each firing through Execute lowers it; at zero the
 * wrapper is cleared and returned to a pool. RemoveAll drops every pending post of an action at
 * once. After Dispose, Add, RemoveAll and Execute do nothing. One lock guards the lookup, the pool
 * and the disposed flag.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Java.Lang;

namespace Cyrodor.Threading.Android.Implementation
{
   internal class RunnableQueue 
    {
        private const int INITIAL_POOL_SIZE = 10;
        private global::Android.OS.Handler handler;
        private bool isDisposed;
        private readonly object lockObject = new object();
        private readonly Dictionary<Action, RunnableAction> lookup = new Dictionary<Action, RunnableAction>();
        private readonly Queue<RunnableAction> unusedRunnable = new Queue<RunnableAction>();

        public RunnableQueue(global::Android.OS.Handler threadHandler)
        {
            isDisposed = false;

            // Ten wrappers are created up front. GetNewRunnable makes more when the pool is empty,
            // and recycled wrappers are queued back with no limit.
            for (var i = 0; i < INITIAL_POOL_SIZE; i++)
                unusedRunnable.Enqueue(new RunnableAction(Execute));

            handler = threadHandler;
        }

        public void Add(Action action, long delayInMs)
        {
            lock (lockObject)
            {
                if (!isDisposed)
                {
                    // Posting the same action twice reuses its wrapper and posts the same Runnable
                    // twice. For example, Add(a, 100) then Add(a, 200) leaves RefCount at 2; the
                    // first firing lowers it to 1, and the second lowers it to 0, which recycles
                    // the wrapper.
                    var runnableAction = GetLookupRunnable(action);

                    if (runnableAction == null)
                    {
                        runnableAction = GetNewRunnable();
                        runnableAction.Action = action;
                        runnableAction.RefCount = 1;
                        lookup.Add(action, runnableAction);
                    }
                    else runnableAction.RefCount++;

                    handler.PostDelayed(runnableAction.Runnable, delayInMs);
                }
            }
        }

        public void Dispose()
        {
            lock (lockObject)
            {
                if (!isDisposed)
                {
                    isDisposed = true;

                    while (unusedRunnable.Count > 0)
                        unusedRunnable.Dequeue().Dispose();

                    foreach (var item in lookup)
                    {
                        handler.RemoveCallbacks(item.Value.Runnable);
                        item.Value.Dispose();
                    }
                    lookup.Clear();
                    handler = null;
                }
            }
        }

        public void RemoveAll(Action action) 
        {
            lock (lockObject)
            {
                if (!isDisposed)
                {
                    var runnableAction = GetLookupRunnable(action);

                    if (runnableAction != null)
                    {
                        lookup.Remove(action);
                        // RemoveCallbacks drops every pending post of this Runnable, so the whole
                        // RefCount is discarded at once.
                        handler.RemoveCallbacks(runnableAction.Runnable);
                        runnableAction.Clear();
                        unusedRunnable.Enqueue(runnableAction);
                    }
                }
            }
        }

        /// <summary>
        /// The action is read under the lock but invoked after the lock is released, so other
        /// threads calling Add or RemoveAll are not held up while it runs. A wrapper that fires
        /// after Dispose yields no action.
        /// </summary>
        void Execute(RunnableAction runnableAction)
        {
            Action action = null;

            lock (lockObject)
            {
                if (!isDisposed && runnableAction != null)
                {
                    action = runnableAction.Action;
                    runnableAction.RefCount--;

                    if (runnableAction.RefCount == 0)
                    {
                        lookup.Remove(action);
                        runnableAction.Clear();
                        unusedRunnable.Enqueue(runnableAction);
                    }
                }
            }

            if (action != null)
                action();

        }

        RunnableAction GetLookupRunnable(Action action)
        {
            RunnableAction runnableAction;

            if (lookup.TryGetValue(action, out runnableAction))
                return runnableAction;

            return null;
        }

        RunnableAction GetNewRunnable()
        {
            if (unusedRunnable.Count > 0)
                return unusedRunnable.Dequeue();

            return new RunnableAction(Execute);
        }
    }

    internal class RunnableAction
    {
        /// <summary>
        /// Set to RunnableQueue.Execute and cleared by Dispose, so a Run arriving afterwards
        /// invokes nothing.
        /// </summary>
        Action<RunnableAction> callback;
        public Action Action { get; set; }
        public int RefCount { get; set; }
        public Java.Lang.Runnable Runnable { get; private set; }

        public RunnableAction(Action<RunnableAction> execute)
        {
            callback = execute;
            this.Runnable = new Java.Lang.Runnable(Run);
        }

        public void Clear()
        {
            RefCount = 0;
            Action = null;
        }

        public void Dispose()
        {
            Clear();
            this.Runnable.Dispose();
            callback = null;
            Runnable = null;
        }

        void Run()
        {
            callback?.Invoke(this);
        }
    }
}
