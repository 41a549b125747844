/*
 * Runs work on a chosen thread through an Android Handler, either the main UI thread or a looper
 * thread started here. Each queue stores the managed thread id of its target thread, and Call
 * compares against it to decide between running an action inline and posting it. Post sends
 * straight to the handler, while PostDelayed goes through a RunnableQueue bound to the same
 * handler, so Cancel clears both paths. Quit disposes the queue before the handler, and the worker
 * variant then stops its thread.
 */
using System;
using System.Threading;
using Cyrodor.Threading.Android.Implementation;
using Cyrodor.Threading.Core;

namespace Cyrodor.Threading.Android.API
{
    public abstract class BaseThreadQueue 
    {
        /// <summary>
        /// Created by each subclass constructor after ThreadHandler and ThreadId are set.
        /// </summary>
        internal RunnableQueue Queue;
        protected global::Android.OS.Handler ThreadHandler { get; set; }

        public int ThreadId
        {
            get;
            protected set;
        }

        public virtual void Quit()
        {
            Queue.Dispose();
            ThreadHandler.Dispose();
        }

        /// <summary>
        /// When already on the target thread the action completes before Call returns; otherwise it
        /// runs later.
        /// </summary>
        public void Call(Action action)
        {
            if (IsOnSameThread())
                action();
            else
                Post(action);
        }

        /// <summary>
        /// Clears immediate posts made through Post and every pending delayed post of this action,
        /// however many times it was added.
        /// </summary>
        public void Cancel(Action action)
        {
            ThreadHandler.RemoveCallbacks(action);
            Queue.RemoveAll(action);
        }

        public bool IsOnSameThread()
        {
            return Thread.CurrentThread.ManagedThreadId == ThreadId;
        }

        public void Post(Action action)
        {
            ThreadHandler.Post(action);
        }

        public void PostDelayed(Action action, long delayInMs)
        {
            Queue.Add(action, delayInMs);
        }
    }

    public class UIThreadQueue : BaseThreadQueue,IUIThreadQueue
    {
        public UIThreadQueue()
        {
            ThreadHandler = new global::Android.OS.Handler(global::Android.OS.Looper.MainLooper);    

            // Off the main thread, the id can only be read by code running there, so a callback is
            // posted and the constructor blocks until it has stored the id.
            if (global::Android.OS.Looper.MainLooper == global::Android.OS.Looper.MyLooper())
                ThreadId = Thread.CurrentThread.ManagedThreadId;
            else
            {
                var threadIdSet = new ManualResetEvent(false);
                ThreadHandler.Post(() =>
                    {
                        ThreadId = Thread.CurrentThread.ManagedThreadId;
                        threadIdSet.Set();
                    });
                threadIdSet.WaitOne();
                threadIdSet.Dispose();
            }
            Queue = new RunnableQueue(this.ThreadHandler);
        }

    }

	public class WorkerThreadQueue : BaseThreadQueue, IWorkerThreadQueue
    {
        private readonly LooperThread thread;

        public WorkerThreadQueue()
        {
            // Context is assigned before Start so that Run installs it as the thread's
            // SynchronizationContext before the looper starts.
            thread = new LooperThread("WorkerThread") { Context = new WorkerSyncContext(this) };
            thread.Start();

            ThreadHandler = new global::Android.OS.Handler(thread.Looper);
            ThreadId = thread.ThreadIdentifier;
            Queue = new RunnableQueue(this.ThreadHandler);
        }

        public override void Quit()
        {
            base.Quit();
            thread.Quit();
        }
    }

    class LooperThread : global::Android.OS.HandlerThread
    {
        private readonly ManualResetEvent threadIdentifierSet;
        private Int32 threadIdentifier;

        public SynchronizationContext Context { get; set;}

        public Int32 ThreadIdentifier 
        {
            get 
            {
                // Blocks until Run has stored the id, so a caller on another thread never reads
                // the default zero.
                this.threadIdentifierSet.WaitOne();
                return this.threadIdentifier;
            }

            private set 
            {
                this.threadIdentifier = value;
            }
        }

        public LooperThread(String name): base(name)
        {
            this.threadIdentifierSet = new ManualResetEvent(false);
        }

        public override void Run()
        {
            if (this.Context != null)
            {
                SynchronizationContext.SetSynchronizationContext(this.Context);
            }
            this.ThreadIdentifier = Thread.CurrentThread.ManagedThreadId;
            this.threadIdentifierSet.Set();
            base.Run();
        }
    }
}
