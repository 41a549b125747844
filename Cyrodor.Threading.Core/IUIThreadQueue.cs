namespace Cyrodor.Threading.Core
{
    /// <summary>
    /// The queue bound to the UI thread.
    /// </summary>
    public interface IUIThreadQueue : IThreadQueue
    {
    }
}
