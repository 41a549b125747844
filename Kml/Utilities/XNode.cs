/*
 * Base for tree nodes: the first-child and next-sibling links, settable only inside this assembly,
 * plus the node's type.
 */
using System.Xml;

namespace Kml.Utilities
{
    public abstract class XNode
    {
        public abstract XNode FirstNode { get; internal set; }

        public abstract XNode NextNode { get; internal set; }

        public abstract XmlNodeType NodeType { get; }

    }
}
