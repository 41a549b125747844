/*
 * Contract for scheduling actions onto a single thread identified by ThreadId, with cancellation,
 * delayed posting and quitting.
 */
using System;

namespace Cyrodor.Threading.Core
{
    public interface IThreadQueue
    {
        int ThreadId { get; }

        void Call(Action action);

        void Cancel(Action action);

        bool IsOnSameThread();

        void Post(Action action);

        void PostDelayed(Action action, long delayInMs);

        void Quit();
    }
}
