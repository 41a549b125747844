using System.Collections;
using System.Collections.Generic;

namespace Kml.Utilities
{
    /// <summary>
    /// A list of dirtyable items that records whether it changed since the last Reset; it is also
    /// dirty while any of its items is.
    /// </summary>
    public class DirtyList<T> : IEnumerable<T>, IDirtyable where T : IDirtyable
    {
        public int Count
        {
            get { return items.Count; }
        }

        public bool IsDirty
        {
            get
            {
                if (isDirty)
                {
                    return true;
                }

                foreach (var item in items)
                {
                    if (item.IsDirty)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public T this[int index]
        {
            get { return items[index]; }
        }

        public DirtyList()
        {
            items = new List<T>();
        }

        /// <summary>
        /// The items are shared, not copied, so their changes show up in every list holding them.
        /// A list built with items starts dirty, as if they had been added one by one.
        /// </summary>
        public DirtyList(IEnumerable<T> collection)
        {
            items = new List<T>(collection);
            isDirty = items.Count > 0;
        }

        public void Add(T item)
        {
            items.Add(item);
            isDirty = true;
        }

        public ReadOnlyDirtyList<T> AsReadOnly()
        {
            return new ReadOnlyDirtyList<T>(this);
        }

        public bool Contains(T item)
        {
            return items.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            items.CopyTo(array, arrayIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        public int IndexOf(T item)
        {
            return items.IndexOf(item);
        }

        /// <summary>
        /// Clears the list's own flag and resets every item, so the whole tree below reports clean.
        /// </summary>
        public void Reset()
        {
            isDirty = false;

            foreach (var item in items)
            {
                item.Reset();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private readonly List<T> items;
        private bool isDirty;
    }
}
