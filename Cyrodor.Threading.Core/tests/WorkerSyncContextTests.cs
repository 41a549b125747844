/*
 * Checks that an async lambda posted to a worker resumes on the worker thread after an await. The
 * await captures the WorkerSyncContext current there and posts the continuation back to the queue.
 */
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Cyrodor.Threading.Core.Tests
{
    public class WorkerSyncContextTests
    {
        [Fact]
        public void AwaitInAWorkerActionResumesOnTheWorkerQueue()
        {
            var worker = new WorkerQueue();
            int resumedOn = 0;
            var done = new ManualResetEventSlim();

            worker.Post(async () =>
            {
                await Task.Delay(20);
                // The delay completes on a pool thread, so resuming on the worker proves the
                // continuation went through the worker's context.
                resumedOn = Thread.CurrentThread.ManagedThreadId;
                done.Set();
            });

            Assert.True(done.Wait(2000));
            Assert.Equal(worker.ThreadId, resumedOn);
            worker.Quit();
        }
    }
}
