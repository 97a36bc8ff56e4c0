/*
 * XML serialization model for a SOCFamily element that pairs a nested Items element with a ToolTip
 * text element.
 */
using System.Xml.Serialization;

namespace Intel.NORLAVEX.PowerBoss.XMLClass
{
    [XmlRoot(ElementName = "SOCFamily")]
    public class SOCFamily
    {
        [XmlElement(ElementName = "Items")]
        public Items Items { get; set; }
        [XmlElement(ElementName = "ToolTip")]
        public string ToolTip { get; set; }
    }
}
