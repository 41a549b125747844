using System.Collections.Generic;

namespace Stingray.Utils.API
{
    /// <summary>
    /// Remembers which items each delegate waits on, so a delegate can be taken off them all
    /// without knowing them. Not thread-safe: callers lock around it.
    /// </summary>
    public class ItemDelegateLookup<TDelegate, TItem> where TItem : IDelegateHolder<TDelegate>
    {
        /// <summary>
        /// Attaches the delegate to the item and records the pair.
        /// </summary>
        public void AddDelegateToItem(TDelegate itemDelegate, TItem item)
        {
            List<TItem> items;
            if (!lookup.TryGetValue(itemDelegate, out items))
            {
                items = new List<TItem>();
                lookup.Add(itemDelegate, items);
            }

            items.Add(item);
            item.AddDelegate(itemDelegate);
        }

        /// <summary>
        /// Forgets every record without detaching any delegate.
        /// </summary>
        public void ClearLookup()
        {
            lookup.Clear();
        }

        /// <summary>
        /// Detaches the delegate from every item it was added to and forgets it.
        /// </summary>
        public void RemoveDelegate(TDelegate itemDelegate)
        {
            List<TItem> items;
            if (lookup.TryGetValue(itemDelegate, out items))
            {
                lookup.Remove(itemDelegate);
                foreach (TItem item in items)
                {
                    item.RemoveDelegate(itemDelegate);
                }
            }
        }

        /// <summary>
        /// Forgets the records of the item; its delegates stay attached, so the item can still
        /// call them.
        /// </summary>
        public void RemoveItem(TItem item)
        {
            List<TDelegate> emptied = new List<TDelegate>();
            foreach (KeyValuePair<TDelegate, List<TItem>> entry in lookup)
            {
                entry.Value.RemoveAll(recorded => EqualityComparer<TItem>.Default.Equals(recorded, item));
                if (entry.Value.Count == 0)
                {
                    emptied.Add(entry.Key);
                }
            }

            foreach (TDelegate itemDelegate in emptied)
            {
                lookup.Remove(itemDelegate);
            }
        }

        private readonly Dictionary<TDelegate, List<TItem>> lookup = new Dictionary<TDelegate, List<TItem>>();
    }
}
