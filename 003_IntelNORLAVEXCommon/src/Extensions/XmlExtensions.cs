using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Intel.NORLAVEX.Common.Extensions
{
    /// <summary>
    /// Settings files keep one value per element and a list as one child element per entry.
    /// </summary>
    public static class XmlExtensions
    {
        private const string LIST_ITEM_ELEMENT_NAME = "Item";

        /// <summary>
        /// Appends an element holding the value's text to parent.
        /// </summary>
        public static XmlElement CreateElement(this XmlDocument document, XmlNode parent, string name, object value)
        {
            var element = document.CreateElement(name);
            element.InnerText = value == null ? string.Empty : value.ToString();
            parent.AppendChild(element);
            return element;
        }

        public static XmlElement CreateElementFromCollection(this XmlDocument document, XmlNode parent, string name, IEnumerable<string> values)
        {
            var element = document.CreateElement(name);
            foreach (var value in values)
            {
                document.CreateElement(element, LIST_ITEM_ELEMENT_NAME, value);
            }
            parent.AppendChild(element);
            return element;
        }

        /// <summary>
        /// Reads back a list written by CreateElementFromCollection.
        /// </summary>
        public static List<string> RestoreStringListFromXml(this XmlNode node)
        {
            return node.ChildNodes.OfType<XmlElement>().Select(element => element.InnerText).ToList();
        }
    }
}
