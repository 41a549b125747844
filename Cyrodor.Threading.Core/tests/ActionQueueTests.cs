/*
 * Checks that ActionQueue pops actions in the order they were queued, and that Cancel removes
 * every queued copy of one delegate instance while leaving other lambdas alone.
 */
using System;
using System.Collections.Generic;
using Cyrodor.Threading.Core;
using Xunit;

namespace Cyrodor.Threading.Core.Tests
{
    public class ActionQueueTests
    {
        [Fact]
        public void PopsInQueueOrderAndCancelDropsEveryCopy()
        {
            var ran = new List<string>();
            Action save = () => ran.Add("save");
            var queue = new ActionQueue();
            queue.QueueAction(save);
            queue.QueueAction(() => ran.Add("load"));
            queue.QueueAction(save);
            queue.QueueAction(() => ran.Add("draw"));

            queue.Cancel(save);

            // PopFirst gives null once the queue is empty, which ends the loop.
            for (Action action = queue.PopFirst; action != null; action = queue.PopFirst)
            {
                action();
            }
            Assert.Equal(new[] { "load", "draw" }, ran);
        }
    }
}
