using System;
using System.Threading;
using System.Threading.Tasks;

namespace Cyrodor.Threading.Core.Tests
{
    /// <summary>
    /// Starts the queue's loop on a plain background thread, as a platform implementation would.
    /// </summary>
    internal class ThreadImpl : IThreadQueueImpl
    {
        public Thread Thread { get; private set; }

        public int CreateAndStartThread(Action threadFunction)
        {
            Thread = new Thread(() => threadFunction()) { IsBackground = true };
            Thread.Start();
            return Thread.ManagedThreadId;
        }

        public void SetSynchronizationContext(SynchronizationContext syncContext)
        {
            SynchronizationContext.SetSynchronizationContext(syncContext);
        }
    }

    /// <summary>
    /// A worker queue on a ThreadQueue whose thread has a WorkerSyncContext on this queue, so that
    /// awaits inside worker actions resume on the worker thread.
    /// </summary>
    internal class WorkerQueue : IWorkerThreadQueue
    {
        public WorkerQueue()
        {
            Impl = new ThreadImpl();
            Queue = new ThreadQueue(new WorkerSyncContext(this), Impl);
        }

        public ThreadImpl Impl { get; }

        public ThreadQueue Queue { get; }

        public int ThreadId
        {
            get { return Queue.ThreadIdentifier; }
        }

        public void Call(Action action)
        {
            if (IsOnSameThread())
                action();
            else
                Post(action);
        }

        public void Cancel(Action action)
        {
            Queue.Cancel(action);
        }

        public bool IsOnSameThread()
        {
            return Thread.CurrentThread.ManagedThreadId == ThreadId;
        }

        public void Post(Action action)
        {
            Queue.QueueAction(action);
        }

        public void PostDelayed(Action action, long delayInMs)
        {
            Task.Delay(TimeSpan.FromMilliseconds(delayInMs)).ContinueWith(task => Post(action));
        }

        public void Quit()
        {
            Queue.Release();
        }
    }
}
