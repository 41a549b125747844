/*
 * Immutable name and value of one XML attribute; the internal constructor means only this assembly
 * creates them.
 */
namespace Kml.Utilities
{
    public class XAttribute
    {
        public string Name { get; private set; }
        public string Value { get; private set; }

        internal XAttribute(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }
}
