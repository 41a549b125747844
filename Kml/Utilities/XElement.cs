using System.Collections.Generic;
using System.Xml;

namespace Kml.Utilities
{
    /// <summary>
    /// An element node holding its name, text, parent, line position and attributes; XDocument sets
    /// the child and sibling links while it builds the tree.
    /// </summary>
    public class XElement : XNode, IXmlLineInfo
    {
        public override XNode FirstNode { get; internal set; }
        public int LineNumber { get; private set; }
        public int LinePosition { get; private set; }
        public string Name { get; private set; }
        public override XNode NextNode { get; internal set; }

        public override XmlNodeType NodeType
        {
            get { return XmlNodeType.Element; }
        }

        public XElement Parent { get; private set; }
        public string Value { get; internal set; }

        /// <summary>
        /// Returns null when the attribute is absent.
        /// </summary>
        public XAttribute Attribute(string name)
        {
            XAttribute attribute;
            return attributes.TryGetValue(name, out attribute) ? attribute : null;
        }

        public bool HasAttribute(string name)
        {
            return attributes.ContainsKey(name);
        }

        public bool HasAttributes()
        {
            return 0 < attributes.Count;
        }

        /// <summary>
        /// False when the element was built without line info, since both positions are then -1.
        /// </summary>
        public bool HasLineInfo()
        {
            return LinePosition >= 0;
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Reads the reader's current element. Attributes are copied by stepping through them,
        /// after which MoveToElement puts the reader back on the element, so the caller's
        /// IsEmptyElement check sees the element rather than an attribute.
        /// </summary>
        internal XElement(XElement parent, IXmlLineInfo lineInfo, XmlReader reader)
        {
            Parent = parent;
            Name = reader.Name;
            Value = string.Empty;

            if (lineInfo != null)
            {
                LineNumber = lineInfo.LineNumber;
                LinePosition = lineInfo.LinePosition;
            }
            else
            {
                LineNumber = -1;
                LinePosition = -1;
            }

            if (reader.HasAttributes)
            {
                while (reader.MoveToNextAttribute())
                {
                    attributes.Add(reader.Name, new XAttribute(reader.Name, reader.Value));
                }

                reader.MoveToElement();
            }
        }

        /// <summary>
        /// Keyed by the attribute name as the reader reports it, prefix included.
        /// </summary>
        private readonly Dictionary<string, XAttribute> attributes = new Dictionary<string, XAttribute>();
    }
}
