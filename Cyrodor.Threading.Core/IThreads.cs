/*
 * Groups the UI and worker thread queues behind one interface.
 */
namespace Cyrodor.Threading.Core
{
    public interface IThreads
    {
        IUIThreadQueue Ui { get; }

        IWorkerThreadQueue Worker { get; }
    }
}
