/*
 * Enumerates an element's child elements by walking the sibling chain from its first child,
 * optionally keeping only those with an exact name. Each GetEnumerator call starts a fresh
 * Iterator, so the same XElementIterator can be looped over more than once.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace Kml.Utilities
{
    public class XElementIterator : IEnumerable<XElement>
    {
        /// <summary>
        /// Null or empty means every child element; a value set after construction applies to
        /// enumerators created later.
        /// </summary>
        public string Filter { get; set; }

        private readonly XNode node;

        public XElementIterator(XElement node)
        {
            // The walk starts from the first child, read once here.
            this.node = node.FirstNode;
        }

        public XElementIterator(XElement node, string filter)
        {
            Filter = filter;
            this.node = node.FirstNode;
        }

        public IEnumerator<XElement> GetEnumerator()
        {
            return new Iterator(node, Filter);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private class Iterator : IEnumerator<XElement>
        {
            public XElement Current
            {
                get
                {
                    // MoveNext stops only on element nodes, so the cast holds; before the first
                    // move it is null.
                    return (XElement) current;
                }
            }

            public Iterator(XNode start, string filter)
            {
                this.start = start;
                this.filter = filter;
            }

            public void Dispose()
            {
            }

            public bool MoveNext()
            {
                // Loops until an element passes the filter or the chain ends. The first pass
                // starts at the first child; later passes step to the next sibling. With no
                // children, current becomes null on the first pass and the loop exits, returning
                // false.
                while (current != null || false == isStarted)
                {
                    if (isStarted)
                    {
                        current = current.NextNode;
                    }
                    else
                    {
                        isStarted = true;
                        current = start;
                    }

                    if (current == null || current.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }

                    if (string.IsNullOrEmpty(filter))
                    {
                        return true;
                    }

                    // Names compare with ordinal equality, so case must match.
                    if (((XElement) current).Name == filter)
                    {
                        return true;
                    }
                }

                return false;
            }

            public void Reset()
            {
                // Goes back to before the first child, so the next MoveNext starts over.
                isStarted = false;
                current = null;
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            private readonly string filter;
            private readonly XNode start;
            private bool isStarted;
            private XNode current;
        }
    }
}
