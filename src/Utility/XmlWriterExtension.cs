/*
 * Extension helpers for XmlWriter that write a string value as a child element or as an attribute
 * of the element still open.
 */
using System.Runtime.CompilerServices;
using System.Xml;

namespace Syteto.SQLTester.Utility
{
    internal static class XmlWriterExtension
    {
        internal static void SaveStringValue(this XmlWriter writer, string key, string value)
        {
            writer.WriteStartElement(key);

            // A null or empty value writes no text, leaving an empty element.
            writer.WriteString(value);

            writer.WriteEndElement();
        }

        internal static void SaveStringAttribute(this XmlWriter writer, string attr, string value)
        {
            // This must be called while a start tag is still open, before any content is written
            // to that element.
            writer.WriteStartAttribute(attr);

            writer.WriteString(value);

            writer.WriteEndAttribute();
        }
    }
}
