/*
 * Holds one thermal zone's settings and its list of states, and reads and writes them as XML
 * itself through IXmlSerializable. ReadXml loads the whole zone element at once, sets each scalar
 * only when its child element is present, and rebuilds ZoneStates from the ZoneState children.
 * WriteXml writes every scalar, then each state inside a ZoneStates element. Both directions share
 * one static XmlSerializer for ZoneState, so the state elements written here carry the name
 * ReadXml looks for. Sensor and device name lists are computed from the states on each get rather
 * than stored.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement;
using System.Xml.Linq;
using Intel.NORLAVEX.TTC.Models.ThermalManagement.DPTF;

namespace Intel.NORLAVEX.TTC.Models.ThermalManagement
{
    /// <summary>
    /// Represents a zone as defined in the Thermal Management Schema Rev 11
    /// </summary>
    public class Zone : IZone, IXmlSerializable
    {
        private const double DEFAULT_THRESHOLD = 40; //40C is the lowest common value that should not cause the zone to enter
        private const double DEFAULT_DEBOUNCE_INTERVAL = 2.0;
        /// <summary>
        /// The root name makes each serialized state an element named ZoneState, which is the name
        /// ReadXml selects when reading.
        /// </summary>
        private static readonly XmlSerializer ZoneStateSerializer = new XmlSerializer(typeof(ZoneState), new XmlRootAttribute("ZoneState"));

        public int ZoneID { get; set; }
        public string ZoneName { get; set; }
        public int SupportsUEvent { get; set; } //xsd restricts value to 0 or 1
        public int SensorLogic { get; set; } //Value restricted to values 0 or 1
        public double DebounceInterval { get; set; }
        public int CriticalShutdown { get; set; } //Celsius guardband over setpoint of throttle to critical shutdown

        /// <summary>
        /// The constructor and ReadXml both set this to a new collection, but the setter accepts
        /// null, which the two name getters below allow for.
        /// </summary>
        public ObservableCollection<IZoneState> ZoneStates { get; set; }

        [XmlIgnore]
        public List<string> SensorsNames
        {
            get
            {
                // Returns null, not an empty list, when there are no states.
                if (ZoneStates == null || ZoneStates.Count == 0) { return null; }
                // Takes the union of sensor names across all states, keeping first-seen order. For
                // example, states with sensors {A, B} and {B, C} give [A, B, C].
                return ZoneStates.SelectMany(x => x.SensorsThresholds.Select(y => y.Sensor)).Distinct().ToList();
            }
        }

        [XmlIgnore]
        public List<string> DevicesNames
        {
            get
            {
                if (ZoneStates == null || ZoneStates.Count == 0) { return null; }
                return ZoneStates.SelectMany(x => x.DevicesStates.Select(y => y.Device)).Distinct().ToList();
            }
        }

        /// <summary>
        /// Pairs each device with an empty state string and adds a threshold entry for each sensor.
        /// It then appends the new state and returns it. Duplicate names are not filtered, and null
        /// lists throw in the foreach.
        /// </summary>
        public ZoneState AddThermalState(string name, List<string> devices_names, List<string> sensors_names)
        {
            var state = new ZoneState() { Name = name };
            foreach (var device in devices_names)
            {
                state.DevicesStates.Add(new DeviceStatePair(device, ""));
            }
            foreach (var sensor in sensors_names)
            {
                state.AddSensorThreshold(sensor);
            }
            ZoneStates.Add(state);
            return state;
        }

        public Zone()
        {
            this.ZoneStates = new ObservableCollection<IZoneState>();
            // Because ReadXml assigns only the elements it finds, a zone read without
            // DebounceInterval keeps this 2.0 default.
            this.DebounceInterval = DEFAULT_DEBOUNCE_INTERVAL;
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // ReadFrom consumes the entire current element and moves the reader past it, so the
            // caller's reader continues after the zone.
            var elem = XNode.ReadFrom(reader) as XElement;

            var zoneIdElem = elem.Element("ZoneID");
            // int.Parse throws FormatException on non-integer text; the same holds for the other
            // integer elements.
            if (zoneIdElem != null) { ZoneID = int.Parse(zoneIdElem.Value); }

            var zoneNameElem = elem.Element("ZoneName");
            if (zoneNameElem != null) { ZoneName = zoneNameElem.Value; }

            var uEventElem = elem.Element("SupportsUEvent");
            if (uEventElem != null) { SupportsUEvent = int.Parse(uEventElem.Value); }

            var sensorLogicElem = elem.Element("SensorLogic");
            if (sensorLogicElem != null) { SensorLogic = int.Parse(sensorLogicElem.Value); }

            var debounceElem = elem.Element("DebounceInterval");
            // Read with the invariant culture, as WriteXml writes it; values saved earlier under the
            // current culture are still read with that culture.
            double debounce;
            // For example, "2.5" parses on the first try. "2,5" fails the invariant parse with
            // these styles and falls through to double.Parse, which gives 2.5 under a
            // comma-decimal culture.
            if (debounceElem != null) { DebounceInterval = double.TryParse(debounceElem.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out debounce) ? debounce : double.Parse(debounceElem.Value); }

            var shutdownElem = elem.Element("CriticalShutdown");
            if (shutdownElem != null) { CriticalShutdown = int.Parse(shutdownElem.Value); }

            var zoneStatesElem = elem.Element("ZoneStates");
            // The collection is replaced even when the ZoneStates element is missing, so reading
            // always discards previously held states.
            this.ZoneStates = new ObservableCollection<IZoneState>();
            if (zoneStatesElem != null)
            {
                foreach (var zoneElem in zoneStatesElem.Elements("ZoneState"))
                {
                    // Each state is deserialized through its own reader over that one element.
                    var zoneState = (ZoneState)ZoneStateSerializer.Deserialize(zoneElem.CreateReader());
                    this.ZoneStates.Add(zoneState);
                }
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            var ns = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace stops XmlSerializer from adding xsi
            // and xsd namespace declarations to every ZoneState element.
            ns.Add("", "");

            // The caller writes the enclosing zone element. Order here does not matter to ReadXml,
            // which looks children up by name.
            writer.WriteElementString("ZoneID", this.ZoneID.ToString());
            writer.WriteElementString("ZoneName", this.ZoneName);
            writer.WriteElementString("SupportsUEvent", this.SupportsUEvent.ToString());
            writer.WriteElementString("SensorLogic", this.SensorLogic.ToString());
            writer.WriteElementString("DebounceInterval", this.DebounceInterval.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("CriticalShutdown", this.CriticalShutdown.ToString());

            writer.WriteStartElement("ZoneStates");
            // The foreach casts each IZoneState to ZoneState, so any other implementation in the
            // collection throws InvalidCastException.
            foreach (ZoneState zoneState in this.ZoneStates)
            {
                ZoneStateSerializer.Serialize(writer, zoneState, ns);
            }
            writer.WriteEndElement(); //end ZoneStates
        }
    }
}
