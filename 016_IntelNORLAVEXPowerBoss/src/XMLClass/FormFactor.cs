/*
 * XML serialization model for a FormFactor element that holds one nested Items element.
 */
using System.Xml.Serialization;

namespace Intel.NORLAVEX.PowerBoss.XMLClass
{
    [XmlRoot(ElementName = "FormFactor")]
    public class FormFactor
    {
        [XmlElement(ElementName = "Items")]
        public Items Items { get; set; }
    }
}
