/*
 * Holds a thermal management policy made of throttling devices and sensor-to-device relationships,
 * and converts it to and from XML by hand. ReadXml and WriteXml hand each Device and
 * ThermalRelationship element to its own XmlSerializer, and ToXml wraps the WriteXml output in the
 * ThermalManagementPolicy root. Validate() checks the policy's internal consistency, and its
 * overload checks the source and sensor names against a transient characterization.
 */
using Intel.NORLAVEX.TTC.Interfaces;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement.DPTF;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml.Linq;

namespace Intel.NORLAVEX.TTC.Models.ThermalManagement.DPTF
{
    [XmlRoot("ThermalManagementPolicy")]
    public class DPTFThermalPolicy : IDPTFThermalPolicy, Intel.NORLAVEX.TTC.Interfaces.ThermalManagement.IThermalManagementPolicy, IXmlSerializable
    {
        /// <summary>
        /// Priorities run from 1 (lowest) to 10 (highest), so PRIORITY_NUM equals PRIORITY_MAX -
        /// PRIORITY_MIN + 1.
        /// </summary>
        public const int PRIORITY_MAX = 10; // Highest priority setting value
        public const int PRIORITY_MIN = 1;  // Lowest priority settings value
        public const int PRIORITY_NUM = 10; // Total number of priority levels

        #region Properties

        public IEnumerable<string> Sources
        {
            get
            {
                // Flattens every device's source names into one sequence and drops duplicates, so
                // a source shared by two devices appears once. The sequence is rebuilt on each
                // enumeration.
                return Devices.Select(d => d.Sources.Select(src => src.Name)).SelectMany(x => x).Distinct();
            }
        }

        public List<Device> Devices { get; set; }

        /// <summary>
        /// Returns the same list object, so callers that use the interface see later changes to
        /// Devices.
        /// </summary>
        IEnumerable<IDevice> IDPTFThermalPolicy.Devices { get { return Devices; } }

        /// <summary>
        /// List of all thermal sensing relationships
        /// </summary>
        public List<ThermalRelationship> ThermalRelationships { get; set; }
        IEnumerable<IThermalRelationship> IDPTFThermalPolicy.ThermalRelationships { get { return ThermalRelationships; } }

        #endregion

        #region Constructors

        /// <summary>
        /// Both lists start empty so that Sources, WriteXml and Validate never meet null before any
        /// XML has been read.
        /// </summary>
        public DPTFThermalPolicy()
        {
            Devices = new List<Device>();
            ThermalRelationships = new List<ThermalRelationship>();
        }
        #endregion

        #region Methods

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // XNode.ReadFrom consumes the whole current element, end tag included, which leaves
            // the reader past it as IXmlSerializable requires.
            XElement root = XNode.ReadFrom(reader) as XElement;

            // A missing Devices element keeps the current list. A present one replaces the list,
            // even when it has no Device children, and the same rule holds for
            // ThermalRelationships.
            XElement xDevices = root.Element("Devices");
            if (xDevices != null)
            {
                // The explicit root attribute makes the serializer read elements named Device.
                var xDevice = new XmlSerializer(typeof(Device), new XmlRootAttribute("Device"));

                Devices = new List<Device>();
                foreach (XElement node in xDevices.Elements("Device"))
                {
                    Devices.Add(xDevice.Deserialize(node.CreateReader()) as Device);
                }
            }

            var xThermalRelationships = root.Element("ThermalRelationships");
            if (xThermalRelationships != null)
            {
                var xRelation = new XmlSerializer(typeof(ThermalRelationship), new XmlRootAttribute("ThermalRelationship"));

                ThermalRelationships = new List<ThermalRelationship>();
                foreach (XElement node in xThermalRelationships.Elements("ThermalRelationship"))
                {
                    ThermalRelationships.Add(xRelation.Deserialize(node.CreateReader()) as ThermalRelationship);
                }

            }
        }

        public void WriteXml(XmlWriter writer)
        {
            // The Type attribute must come before any child element, because XmlWriter accepts
            // attributes only while the enclosing start tag is open.
            writer.WriteAttributeString("Type", "DPTF");

            writer.WriteStartElement("Devices");
            // The wrapper element is written even for a null list, and ReadXml turns that empty
            // element into an empty list.
            if (Devices != null)
            {
                var ns = new XmlSerializerNamespaces();
                // Mapping the empty prefix to the empty namespace stops XmlSerializer from adding
                // xsi and xsd declarations to each element.
                ns.Add("", "");

                var xDevices = new XmlSerializer(typeof(Device), new XmlRootAttribute("Device"));

                foreach (var d in Devices)
                {
                    xDevices.Serialize(writer, d, ns);
                }
            }
            writer.WriteEndElement();

            writer.WriteStartElement("ThermalRelationships");
            if (ThermalRelationships != null)
            {
                var ns = new XmlSerializerNamespaces();
                ns.Add("", "");

                var xRelations = new XmlSerializer(typeof(ThermalRelationship), new XmlRootAttribute("ThermalRelationship"));

                foreach (var node in ThermalRelationships)
                {
                    xRelations.Serialize(writer, node, ns);
                }
            }
            writer.WriteEndElement();
        }

        public string ToXml()
        {
            var sb = new StringBuilder();
            var settings = new XmlWriterSettings();
            // With fragment conformance and no declaration, the string starts directly at the
            // ThermalManagementPolicy tag.
            settings.ConformanceLevel = ConformanceLevel.Fragment;
            settings.OmitXmlDeclaration = true;
            using (var writer = XmlWriter.Create(sb, settings))
            {
                // WriteXml expects its caller to have opened the element, as XmlSerializer does,
                // so ToXml opens and closes the root itself.
                writer.WriteStartElement("ThermalManagementPolicy");
                WriteXml(writer);
                writer.WriteEndElement();
            }
            return sb.ToString();
        }

        public void Validate()
        {
            // The checks run in order and throw on the first problem: no relationships, no
            // devices, then each relationship's sensor name, a sample period that must be
            // positive, and its device references.
            if (ThermalRelationships.Count == 0)
                throw new Exception("No thermal relationshipts defined");

            if (Devices.Count() == 0)
                throw new Exception("No throttling devices defined.");

            foreach (var trt in ThermalRelationships)
            {
                if (String.IsNullOrEmpty(trt.Sensor.Name))
                    throw new Exception("Missing sensor name for thermal relationship");

                if (trt.Sensor.SamplePeriod <= 0.0)
                    throw new Exception(String.Format("Invalid sampling period for sensor {0}", trt.Sensor.Name));

                foreach (var policy in trt.DevicesByPriority)
                {
                    foreach (var dev in policy.Devices)
                    {
                        // Device names must match exactly and case-sensitively, and any unknown
                        // name at any priority fails the policy.
                        if (Devices.FirstOrDefault(x => x.Name == dev) == null)
                            throw new Exception(String.Format("Undefined device {0} is used in thermal relationship {1}", dev, trt.Sensor.Name));
                    }
                }
            }
        }

        public void Validate(ITransientCharacterization characterization, string characterizationName, string policyName)
        {
            // Each distinct source name must be either a thermal source or a group source of the
            // characterization.
            foreach (var src in Sources)
            {
                if (!characterization.ThermalSourceNames.Contains(src) && !characterization.GroupSourceNames.Contains(src))
                    throw new Exception("Unknown power source " + src + " used in thermal policy definition");
            }

            //Get all defined sensors in the thermal policy
            IEnumerable<string> sheetSensors = characterization.ThermalSensorNames.Concat(characterization.FrontSkinPointNames).Concat(characterization.BackSkinPointNames);
            IEnumerable<string> policySensors = ThermalRelationships.Select(x => x.Sensor.Name);

            //Every policy sensor should exist on the sheet or it is a skin temp.
            foreach (var sensor in policySensors)
            {
                // FrontSkin and BackSkin pass without a lookup. Every other sensor must appear
                // among the thermal sensor names or the skin point names, and each Contains walks
                // that lazy concatenation again.
                if (!(sensor == "FrontSkin" || sensor == "BackSkin"))
                {
                    if (!sheetSensors.Contains(sensor))
                        throw new Exception("Unknown sensor " + sensor + " used in thermal policy definition");
                }
            }
        }
        #endregion

    }
}
