/*
 * Checks the core WorkerQueue: its thread runs actions in post order, and delayed actions run
 * after their delay. Cancel drops a pending action, and Quit ends the thread so that
 * Impl.Thread.Join returns.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Cyrodor.Threading.Core.Tests
{
    public class ThreadQueueTests
    {
        [Fact]
        public void RunsPostedAndDelayedActionsInOrderOnItsThread()
        {
            var worker = new WorkerQueue();
            var ran = new ConcurrentQueue<(string Name, int Thread)>();

            // Posted first with a 50 ms delay, this action must still run after the three plain
            // posts.
            worker.PostDelayed(() => ran.Enqueue(("delayed", Thread.CurrentThread.ManagedThreadId)), 50);
            for (int i = 0; i < 3; i++)
            {
                // The name is copied inside the loop because all iterations share i; each lambda
                // must capture its own value.
                string name = "posted " + i;
                worker.Post(() => ran.Enqueue((name, Thread.CurrentThread.ManagedThreadId)));
            }

            Assert.True(SpinWait.SpinUntil(() => ran.Count == 4, 2000));
            Assert.Equal(new[] { "posted 0", "posted 1", "posted 2", "delayed" }, ran.Select(r => r.Name));
            Assert.All(ran, r => Assert.Equal(worker.ThreadId, r.Thread));

            worker.Quit();
            Assert.True(worker.Impl.Thread.Join(2000));
        }

        [Fact]
        public void CancelDropsAQueuedActionAndReleaseEndsTheThread()
        {
            var worker = new WorkerQueue();
            var gate = new ManualResetEventSlim();
            var ran = new List<string>();
            System.Action skipped = () => ran.Add("skipped");

            // The first action holds the thread, so the others wait in the queue.
            worker.Post(() => gate.Wait());
            // This post waits behind the gate, so Cancel reaches it before it can run.
            worker.Post(skipped);
            worker.Post(() => ran.Add("kept"));
            worker.Cancel(skipped);
            gate.Set();
            Assert.True(SpinWait.SpinUntil(() => ran.Count == 1, 2000));

            worker.Quit();

            Assert.True(worker.Impl.Thread.Join(2000));
            // Once the loop has ended, posting and releasing again do nothing.
            worker.Post(() => ran.Add("late"));
            // A second Quit after the thread has ended is a no-op, and the late post never runs.
            worker.Quit();
            Assert.Equal(new[] { "kept" }, ran);
        }
    }
}
