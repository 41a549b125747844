/*
 * Builds a small element tree from XML text by streaming through an XmlReader. Elements are
 * created as their start tags are read, with current tracking the innermost open element. An
 * element is linked into its parent's child chain only when it closes. Only elements and their
 * text are kept; other node types are skipped.
 */
using System.IO;
using System.Xml;

namespace Kml.Utilities
{
    public class XDocument
    {
        public XElement Root { get; private set; }

        public static XDocument Load(TextReader textReader, LoadOptions loadOptions)
        {
            return new XDocument(textReader, loadOptions);
        }

        private XDocument(TextReader textReader, LoadOptions loadOptions)
        {
            XmlReader reader = XmlReader.Create(textReader);

            XElement current = null;
            IXmlLineInfo xmlLineInfo = null;

            // Line positions are captured only when SetLineInfo is requested; otherwise elements
            // record -1.
            if ((loadOptions & LoadOptions.SetLineInfo) != 0)
            {
                xmlLineInfo = (IXmlLineInfo) reader;
            }

            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                    {
                        XElement element = new XElement(current, xmlLineInfo, reader);

                        // The first element read becomes the root.
                        if (Root == null)
                        {
                            Root = element;
                        }

                        current = element;

                        // A self-closing tag produces no EndElement, so it is closed right away.
                        if (reader.IsEmptyElement)
                        {
                            current = CloseElement(current);
                        }

                        break;
                    }
                    case XmlNodeType.EndElement:
                    {
                        current = CloseElement(current);
                        break;
                    }
                    case XmlNodeType.Text:
                    case XmlNodeType.CDATA:
                    {
                        // The new text replaces any earlier text, so with mixed content only the
                        // last text run is kept.
                        current.Value = reader.Value;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Appends current after the last child of its parent by walking the sibling chain, then
        /// returns the parent as the new innermost element. For
        /// &lt;a&gt;&lt;b/&gt;&lt;c/&gt;&lt;/a&gt;, b becomes a's first child, c follows b, and
        /// closing a returns null.
        /// </summary>
        private static XElement CloseElement(XElement current)
        {
            if (current.Parent != null)
            {
                if (current.Parent.FirstNode == null)
                {
                    current.Parent.FirstNode = current;
                }
                else
                {
                    XNode last;

                    for (last = current.Parent.FirstNode; last.NextNode != null; last = last.NextNode)
                    {
                    }

                    last.NextNode = current;
                }
            }

            return current.Parent;
        }
    }
}
