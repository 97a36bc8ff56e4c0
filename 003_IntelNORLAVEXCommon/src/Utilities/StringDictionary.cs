/*
 * String-to-string dictionary that XmlSerializer can round-trip as a "dictionary" element holding
 * one "item" element per entry, with the entry's key and value as attributes.
 */
namespace Intel.NORLAVEX.Common.Utilities 
{
    using System.Collections.Generic;
    using System.Windows.Markup;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    [XmlRoot("dictionary")]
    public class StringDictionary : Dictionary<string, string>, IXmlSerializable
    {
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            bool wasEmpty = reader.IsEmptyElement;
            // Read steps past the container's start tag; a self-closing container has no end tag
            // to consume, so returning here is required.
            reader.Read();

            if (wasEmpty)
                return;

            // Reads consecutive item elements and skips any without a key; for a repeated key the
            // first value is kept. Read() after each item moves to the next sibling, and
            // ReadEndElement then consumes the container's end tag.
            while (reader.Name == "item")
            {
                string key = reader["key"];
                if (key != null)
                {
                    if (!ContainsKey(key))
                        Add(key, reader["value"]);
                }
                reader.Read();
            }            
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            foreach (string key in Keys)
            {
                writer.WriteStartElement("item");
                writer.WriteAttributeString("key", key);
                writer.WriteAttributeString("value", this[key]);

                writer.WriteEndElement();
            }
        }

    }
}
