/*
 * A read-only view over a DirtyList. Reads, dirty state and enumeration are forwarded to the
 * wrapped list, so later changes made through that list show through here. Every mutating member
 * throws NotSupportedException, including Reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Kml.Utilities
{
    public class ReadOnlyDirtyList<T> : IDirtyable, IList<T> where T : IDirtyable
    {
        public int Count
        {
            get { return list.Count; }
        }

        public bool IsDirty
        {
            // Reports the wrapped list's flag; the view cannot clear it, because its Reset throws.
            get { return list.IsDirty; }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        /// <summary>
        /// The public indexer has no setter; writing is possible only through the IList interface,
        /// and that throws.
        /// </summary>
        public T this[int index]
        {
            get { return list[index]; }
        }

        public ReadOnlyDirtyList(DirtyList<T> list)
        {
            this.list = list;
        }

        public void Clear()
        {
            throw new NotSupportedException("The list is readonly");
        }

        public bool Contains(T item)
        {
            return list.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            list.CopyTo(array, arrayIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        public int IndexOf(T item)
        {
            return list.IndexOf(item);
        }

        public bool Remove(T item)
        {
            throw new NotSupportedException("The list is readonly");
        }

        public void RemoveAt(int index)
        {
            throw new NotSupportedException("The list is readonly");
        }

        /// <summary>
        /// Explicit IList indexer: reading works, assigning throws.
        /// </summary>
        T IList<T>.this[int index]
        {
            get { return list[index]; }
            set { throw new NotSupportedException("The list is readonly"); }
        }

        /// <summary>
        /// Add and Insert are reachable only through the interfaces, so they do not appear on the
        /// class itself; both throw.
        /// </summary>
        void ICollection<T>.Add(T item)
        {
            throw new NotSupportedException("The list is readonly");
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        void IList<T>.Insert(int index, T item)
        {
            throw new NotSupportedException("The list is readonly");
        }

        /// <summary>
        /// Resetting through IDirtyable is refused, so the dirty flag cannot be cleared through
        /// this view.
        /// </summary>
        void IDirtyable.Reset()
        {
            throw new NotSupportedException("The list is readonly");
        }

        /// <summary>
        /// The wrapped list, held by reference.
        /// </summary>
        private readonly DirtyList<T> list;
    }
}
