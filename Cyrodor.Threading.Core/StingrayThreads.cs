/*
 * Settable implementation of IThreads; both queues stay null until assigned.
 */
namespace Cyrodor.Threading.Core
{
    public class StingrayThreads : IThreads
    {
        public IUIThreadQueue Ui { get; set; }

        public IWorkerThreadQueue Worker { get; set; }
    }
}
