namespace Cyrodor.Threading.Core
{
    /// <summary>
    /// The queue bound to the background worker thread.
    /// </summary>
    public interface IWorkerThreadQueue : IThreadQueue
    {
    }
}
