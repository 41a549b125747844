/*
 * Wraps an IReadOnlyStingrayList so callers get reads and change events, but not the wrapper's
 * source as a field they could reach. Every member forwards to the source at call time, so later
 * changes to the source show through and nothing is copied.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Stingray.Utils.API.Collections
{
    /// <summary>
    /// The read-only view that StingrayList.AsReadOnly returns: it reads through to the list and
    /// passes on its change notifications.
    /// </summary>
    public sealed class ReadOnlyStingrayList<T> : IReadOnlyStingrayList<T>
    {
        public ReadOnlyStingrayList(IReadOnlyStingrayList<T> list)
        {
            source = list;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            // Handlers are stored on the source itself; they stay attached for as long as the
            // source raises events, even after the wrapper is dropped.
            add { source.CollectionChanged += value; }
            remove { source.CollectionChanged -= value; }
        }

        public int Count
        {
            get { return source.Count; }
        }

        public T this[int index]
        {
            // Range checks are left to the source.
            get { return source[index]; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return source.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private readonly IReadOnlyStingrayList<T> source;
    }
}
