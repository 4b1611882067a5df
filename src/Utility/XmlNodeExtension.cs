using System.Xml;

namespace Syteto.SQLTester.Utility
{
    internal static class XmlNodeExtension
    {
        /// <summary>
        /// Returns the text of the key child element, or null when there is no such element.
        /// </summary>
        internal static string GetString(this XmlNode node, string key)
        {
            XmlNode child = node.SelectSingleNode(key);
            return child != null ? child.InnerText : null;
        }
    }
}
