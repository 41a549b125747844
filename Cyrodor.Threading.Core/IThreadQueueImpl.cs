/*
 * Platform hooks: start a thread that runs a given loop and return its id, and set a
 * synchronization context.
 */
using System;
using System.Threading;

namespace Cyrodor.Threading.Core
{
    public interface IThreadQueueImpl
    {
        int CreateAndStartThread(Action threadFunction);

        void SetSynchronizationContext(SynchronizationContext syncContext);
    }
}
