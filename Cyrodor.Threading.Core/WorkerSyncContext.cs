/*
 * Synchronization context whose asynchronous posts run on a worker thread queue instead of the
 * calling thread.
 */
namespace Cyrodor.Threading.Core
{
    public sealed class WorkerSyncContext : System.Threading.SynchronizationContext
    {
        public WorkerSyncContext(IWorkerThreadQueue workerQueue)
        {
            queue = workerQueue;
        }

        public override void Post(System.Threading.SendOrPostCallback d, object state)
        {
            // Binds the callback and its state into one parameterless action, the only form the
            // queue accepts.
            queue.Post(() => d(state));
        }

        private readonly IWorkerThreadQueue queue;
    }
}
