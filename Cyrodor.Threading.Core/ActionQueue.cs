/*
 * A lock-guarded first-in, first-out list of actions: callers append at the tail, and a consumer
 * takes them from the head one at a time, getting null once the list is empty. Cancel removes
 * every queued entry equal to a given action, and Release empties the list. Every member locks the
 * same list.
 */
using System;
using System.Collections.Generic;
using Stingray.Utils.API;

namespace Cyrodor.Threading.Core
{
    public class ActionQueue
    {
        public Action PopFirst
        {
            get
            {
                Action firstAction = null;

                lock (list)
                {
                    if (list.Count != 0)
                    {
                        firstAction = list.First.Value;
                        list.RemoveFirst();
                    }
                }

                return firstAction;
            }
        }

        public void Cancel(Action action)
        {
            lock (list)
            {
                // Find returns the first match, or null when there is none; the loop then checks
                // the rest of the list for further duplicates.
                LinkedListNode<Action> listNode = list.Find(action);

                while (listNode != null)
                {
                    // Next is read before Remove, because a removed node no longer links to the
                    // rest of the list.
                    LinkedListNode<Action> nextNode = listNode.Next;
                    if (listNode.Value == action)
                    {
                        list.Remove(listNode);
                    }

                    listNode = nextNode;
                }
            }
        }

        public void QueueAction(Action action)
        {
            lock (list)
            {
                list.AddLast(action);
            }
        }

        public void Release()
        {
            lock (list)
            {
                list.Clear();
            }
        }

        private readonly LinkedList<Action> list = ObjectFactory.Create<LinkedList<Action>>();
    }
}
