/*
 * Checks the Android thread queues: the UI queue runs work on the main looper thread, and the
 * worker queue runs work on a thread of its own. Posted work runs in order, and delayed work runs
 * after its delay. Call runs inline only on the queue's own thread. Cancel matches the delegate
 * instance and drops every pending copy of it, and Quit stops the worker.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Cyrodor.Threading.Android.API;
using Xunit;

namespace Cyrodor.Threading.Android.Tests
{
    public class ThreadQueueTests
    {
        /// <summary>
        /// Spins for up to 5 seconds and fails with "timed out" if the condition never holds.
        /// </summary>
        private static void WaitUntil(Func<bool> condition)
        {
            Assert.True(SpinWait.SpinUntil(condition, TimeSpan.FromSeconds(5)), "timed out");
        }

        [Fact]
        public void UiQueueBuiltOffTheMainThreadRunsPostedAndDelayedActionsOnTheMainLooper()
        {
            // The queue is built on the test thread, yet its work must still run on the main
            // thread.
            var queue = new UIThreadQueue();
            var ran = new ConcurrentQueue<(string Name, int Thread, bool OnQueue)>();

            queue.PostDelayed(() => ran.Enqueue(("delayed", Thread.CurrentThread.ManagedThreadId, queue.IsOnSameThread())), 50);
            queue.Post(() => ran.Enqueue(("posted", Thread.CurrentThread.ManagedThreadId, queue.IsOnSameThread())));
            // Called from another thread, Call is queued behind the post, so "called" comes after
            // "posted". The delayed action waits 50 ms and comes last.
            queue.Call(() => ran.Enqueue(("called", Thread.CurrentThread.ManagedThreadId, queue.IsOnSameThread())));

            WaitUntil(() => ran.Count == 3);
            Assert.False(queue.IsOnSameThread());
            Assert.Equal(new[] { "posted", "called", "delayed" }, Array.ConvertAll(ran.ToArray(), r => r.Name));
            // IsOnSameThread is true inside each action and false on the test thread.
            Assert.All(ran, r => Assert.True(r.Thread == queue.ThreadId && r.OnQueue));
            Assert.Equal("main", ThreadName(queue));
        }

        [Fact]
        public void CancelDropsPostedAndDelayedCopiesOfTheAction()
        {
            var queue = new WorkerThreadQueue();
            var ran = new ConcurrentQueue<string>();
            var gate = new ManualResetEventSlim();
            // One delegate instance is shared by all three posts, so Cancel can find each copy.
            Action cancelled = () => ran.Enqueue("cancelled");

            // The worker is held so that the plain post is still pending when Cancel comes.
            queue.Post(() => gate.Wait());
            queue.Post(cancelled);
            queue.PostDelayed(cancelled, 20);
            queue.PostDelayed(() => ran.Enqueue("kept"), 40);
            // This drops both the plain post still waiting behind the gate and the delayed copy;
            // the other delayed action stays.
            queue.Cancel(cancelled);
            gate.Set();

            WaitUntil(() => ran.Count == 1);
            // 60 ms is past both delays, so any cancelled copy still pending would have run by
            // now.
            Thread.Sleep(60);
            Assert.Equal(new[] { "kept" }, ran.ToArray());
            queue.Quit();
        }

        [Fact]
        public void RunnableQueueRunsEachDelayedPostOfTheSameActionAndCancelsThoseLeft()
        {
            var queue = new WorkerThreadQueue();
            var count = 0;
            Action tick = () => Interlocked.Increment(ref count);

            queue.PostDelayed(tick, 10);
            // Two delayed posts of the same delegate both run; the second post does not replace
            // the first.
            queue.PostDelayed(tick, 20);
            WaitUntil(() => Volatile.Read(ref count) == 2);

            queue.PostDelayed(tick, 10);
            // After the 10 ms copy runs, only the 400 ms copy is still pending when Cancel comes.
            queue.PostDelayed(tick, 400);
            WaitUntil(() => Volatile.Read(ref count) == 3);
            queue.Cancel(tick);
            // A post made after Cancel still runs, so Cancel affects only the copies pending at
            // that moment.
            queue.PostDelayed(tick, 10);

            WaitUntil(() => Volatile.Read(ref count) == 4);
            // 450 ms is past the cancelled 400 ms post, so a count of 4 shows it never ran.
            Thread.Sleep(450);
            Assert.Equal(4, Volatile.Read(ref count));
            queue.Quit();
        }

        [Fact]
        public void WorkerQueueRunsOnItsOwnThreadWithItsSyncContextAndCallIsInlineThere()
        {
            var queue = new WorkerThreadQueue();
            var order = new List<string>();
            SynchronizationContext context = null;
            var done = new ManualResetEventSlim();

            queue.Post(() =>
            {
                context = SynchronizationContext.Current;
                // On its own thread Call runs inline, so "call" is added before "after call". The
                // list needs no lock because both adds happen on the worker thread.
                queue.Call(() => order.Add("call"));
                order.Add("after call");
                done.Set();
            });

            Assert.True(done.Wait(TimeSpan.FromSeconds(5)));
            Assert.IsType<Cyrodor.Threading.Core.WorkerSyncContext>(context);
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, queue.ThreadId);
            Assert.Equal(new[] { "call", "after call" }, order);
            Assert.Equal("WorkerThread", ThreadName(queue));

            queue.Quit();
            var ranAfterQuit = false;
            // A post after Quit is dropped and does not throw.
            queue.Post(() => ranAfterQuit = true);
            Thread.Sleep(50);
            Assert.False(ranAfterQuit);
        }

        /// <summary>
        /// Reads the queue thread's name from inside a posted action. If the action has not run
        /// within 5 seconds, the result is null.
        /// </summary>
        private static string ThreadName(BaseThreadQueue queue)
        {
            string name = null;
            var done = new ManualResetEventSlim();
            queue.Post(() =>
            {
                name = Thread.CurrentThread.Name;
                done.Set();
            });
            done.Wait(TimeSpan.FromSeconds(5));
            return name;
        }
    }
}
