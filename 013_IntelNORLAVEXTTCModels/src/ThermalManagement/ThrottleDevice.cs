/*
 * Describes one cooling device of the thermal policy and its named throttle states, and converts
 * it to and from XML by hand. ReadXml takes the device's whole element and reads each known child
 * only if it is present, while WriteXml writes the four fields and a ThrottleStates wrapper. Each
 * throttle state goes through one shared XmlSerializer with the root name ThrottleState.
 * GetThermalActions lists the actions those states carry.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;
using System.Collections.ObjectModel;
using System.Linq;
using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement;
using System.Xml.Linq;


namespace Intel.NORLAVEX.TTC.Models.ThermalManagement
{

    public class ThrottleDevice : IThrottleDevice, IXmlSerializable
    {
        public string CDeviceName { get; set; }
        public int CDeviceID { get; set; }
        public string CDeviceClassPath { get; set; }
        public string CDeviceThrottlePath { get; set; }

        public ObservableCollection<IThrottleState> ThrottleStates { get; set; }

        /// <summary>
        /// Built once and shared by every instance, both for reading and for writing throttle
        /// states.
        /// </summary>
        private static readonly XmlSerializer ThrottleStateSerializer =
            new XmlSerializer(typeof(ThrottleState), new XmlRootAttribute("ThrottleState"));

        public List<IThermalAction> GetThermalActions()
        {
            // Gives one action per throttle state, in collection order, and an empty list when
            // ThrottleStates is null.
            return ThrottleStates != null
                ? ThrottleStates.Select(item => item.Action).ToList()
                : new List<IThermalAction>();
        }

        public ThrottleDevice()
        {
            ThrottleStates = new ObservableCollection<IThrottleState>();
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // Consumes the device's entire element, which leaves the reader positioned past it.
            var root = XNode.ReadFrom(reader) as XElement;

            var element = root.Element("CDeviceName");
            if (element != null)
            {
                CDeviceName = (element).Value;
            }

            element = root.Element("CDeviceID");
            if (element != null)
            {
                // int.Parse throws on text that is not an integer; a missing element leaves
                // CDeviceID unchanged, which is 0 for a new instance.
                CDeviceID = int.Parse(element.Value);
            }

            element = root.Element("CDeviceClassPath");
            if (element != null)
            {
                CDeviceClassPath = (element).Value;
            }

            element = root.Element("CDeviceThrottlePath");
            if (element != null)
            {
                CDeviceThrottlePath = (element).Value;
            }

            var throttleStateElements = root.Element("ThrottleStates");
            if (throttleStateElements != null)
            {
                // States are replaced only when the wrapper element exists; otherwise the existing
                // collection stays as it is.
                ThrottleStates = new ObservableCollection<IThrottleState>();
                foreach (var x in throttleStateElements.Elements("ThrottleState"))
                {
                    ThrottleStates.Add(ThrottleStateSerializer.Deserialize(x.CreateReader()) as IThrottleState);
                }
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("CDeviceName", this.CDeviceName);
            writer.WriteElementString("CDeviceID", this.CDeviceID.ToString());
            writer.WriteElementString("CDeviceClassPath", this.CDeviceClassPath);
            writer.WriteElementString("CDeviceThrottlePath", this.CDeviceThrottlePath);

            // The wrapper element is written even when there are no states, so ReadXml then sets
            // an empty collection.
            writer.WriteStartElement("ThrottleStates");
            if (ThrottleStates != null)
            {
                var ns = new XmlSerializerNamespaces();
                // The empty prefix and namespace keep the serializer from adding xmlns attributes
                // to each ThrottleState element.
                ns.Add("", "");
                foreach (var x in ThrottleStates)
                {
                    // The cast throws for any IThrottleState that is not a ThrottleState.
                    ThrottleStateSerializer.Serialize(writer, (ThrottleState)x, ns);
                }
            }
            writer.WriteEndElement();
        }
    }
}
