using System;
using System.Threading;

namespace Cyrodor.Threading.Core
{
    public class ThreadQueue
    {
        public int ThreadIdentifier { get; private set; }

        public ThreadQueue(SynchronizationContext synchronizationContext, IThreadQueueImpl threadQueueImpl)
        {
            context = synchronizationContext;
            impl = threadQueueImpl;

            // The loop starts on the new thread before the constructor returns, so every field it
            // reads is set first.
            ThreadIdentifier = impl.CreateAndStartThread(ExecuteActionLoop);
        }

        public void Cancel(Action action)
        {
            queue.Cancel(action);
        }

        public void ExecuteActionLoop()
        {
            // Installed on the worker thread itself so awaits inside actions resume here.
            if (context != null) impl.SetSynchronizationContext(context);

            while (!quitThread)
            {
                Action actionToExecute = queue.PopFirst;
                while (actionToExecute != null)
                {
                    actionToExecute();
                    actionToExecute = queue.PopFirst;
                }
                // Actions queued while draining also set the event, so a wakeup is never lost; at
                // worst one extra empty pass.
                autoEvent.WaitOne();
            }

            // Reached only after Release; actions still queued are dropped, not run. The event is
            // disposed under the lock that QueueAction and Release set it under.
            queue.Release();
            lock (autoEvent)
            {
                autoEvent.Dispose();
            }
        }

        public void QueueAction(Action action)
        {
            queue.QueueAction(action);
            // Set after enqueueing so the woken loop sees the new action; after Release there is
            // no loop left to wake.
            lock (autoEvent)
            {
                if (!quitThread) autoEvent.Set();
            }
        }

        public void Release()
        {
            // Wakes a waiting loop so it notices quitThread and exits.
            lock (autoEvent)
            {
                if (!quitThread)
                {
                    quitThread = true;
                    autoEvent.Set();
                }
            }
        }

        private readonly SynchronizationContext context;
        private readonly IThreadQueueImpl impl;

        private readonly AutoResetEvent autoEvent = new AutoResetEvent(false);
        private readonly ActionQueue queue = new ActionQueue();
        private bool quitThread;
    }
}
