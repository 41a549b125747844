/*
 * Keeps the items in a private List, and each Add raises CollectionChanged after the item is in
 * place, with the item and its index. Reads, Count and enumeration go straight to that List.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Stingray.Utils.API.Collections;

namespace Stingray.Utils.API
{
    /// <summary>
    /// A list that raises CollectionChanged, on the calling thread, each time it changes.
    /// </summary>
    public class StingrayList<T> : IReadOnlyStingrayList<T>
    {
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public int Count
        {
            get { return items.Count; }
        }

        public T this[int index]
        {
            get { return items[index]; }
        }

        public void Add(T item)
        {
            items.Add(item);
            // The index is taken after the add, so it is the new item's place: the third item
            // added gives 2.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, items.Count - 1));
        }

        /// <summary>
        /// Returns a read-only view of this list, which follows its later changes.
        /// </summary>
        public IReadOnlyStingrayList<T> AsReadOnly()
        {
            return new ReadOnlyStingrayList<T>(this);
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Adding while this enumeration runs makes the List enumerator throw on its next step.
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            // The local copy keeps a handler removed on another thread between check and call from
            // leaving a null to invoke.
            NotifyCollectionChangedEventHandler handler = CollectionChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        private readonly List<T> items = new List<T>();
    }
}
