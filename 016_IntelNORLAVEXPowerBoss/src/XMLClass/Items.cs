/*
 * XML serialization model for an Items element: Item children become strings, and Selected and ID
 * are read as attributes.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Intel.NORLAVEX.PowerBoss.XMLClass
{
    [XmlRoot(ElementName = "Items")]
    public class Items
    {
        /// <summary>
        /// Each Item element appears directly under Items with no wrapper, and each one becomes one
        /// list entry.
        /// </summary>
        [XmlElement(ElementName = "Item")]
        public List<string> Item { get; set; }
        [XmlAttribute(AttributeName = "Selected")]
        public string Selected { get; set; }
        [XmlAttribute(AttributeName = "ID")]
        public string Id { get; set; }
    }
}
