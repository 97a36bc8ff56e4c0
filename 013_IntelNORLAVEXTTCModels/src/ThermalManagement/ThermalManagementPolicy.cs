using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Intel.NORLAVEX.Common.Extensions;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.TTC.Enums;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement;

namespace Intel.NORLAVEX.TTC.Models.ThermalManagement
{
    /// <summary>
    /// The root of an Android Thermal Management Policy Element
    /// </summary>
    public class ThermalManagementPolicy : IAndroidThermalPolicy
    {
        [XmlIgnore]
        public string Filename { get; set; }

        #region IAndroidThermalPolicy members

        #region IThermalManagementPolicy members
        [XmlIgnore]
        public IEnumerable<string> Sources
        {
            get
            {
                //Only used for validation purposes by the TTC.
                //Therefore this Sources implementation conveniently does not take into account 
                //what happens in any nested State Trees (i.e. Thermal Actions) due to Prochot.
                if (ThrottleDevices == null) return new List<string>();
                
                // Each effected source is counted once however many devices or states name it. A
                // policy with no throttle devices yields an empty list rather than null.
                return ThrottleDevices.SelectMany(x => x.ThrottleStates.SelectMany(action => action.Action.GetEffectedSources().Select(src => src.Source))).Distinct();
                
            }
        }
        #endregion
        #endregion
        public ThermalManagementPolicy()
        {
            SensorsList = new List<ISensor>();
            ThrottleDevices = new List<IThrottleDevice>();
            ZonesList = new List<IZone>();
        }
        /// <summary>
        /// Saves the TM Policy in its native XML format. This overrides the default DataFileModelBase.SaveModelInstance calling 
        /// the ToXml to serialize instead of calling the DataFileModelBase.ToXml which serializes using the XmlSerializer.
        /// The problem DataFileModelBase is that DataFileModelBase.ToXml wasn't designed for writing XML from multiple root 
        /// element serializers such as when the TM Policy serializes Devices, Sensors and Zones.
        /// </summary>
        /// <param name="config"></param>
        public void SaveModelInstance(ConfigFile config)
        {
            
            try
            {
                //Here is the reason for this override: ToXml is used not DataFileModelBase.ToXml ("this" not to assume)
                //While DataFileModelBase.ToXml is called; its too difficult write its code for the TM Policy needs.
                string x = this.ToXml();
                config.ModelInstance = this;
                config.SaveContents(x);
            } 
            catch (Exception e)
            {
                // XmlSerializer wraps parse errors in an InvalidOperationException whose inner
                // exception holds the detail, so that inner exception is passed on. Note that an
                // InvalidOperationException with no inner exception would pass on null here.
                if (e.InnerException is XmlException || e is InvalidOperationException)
                    throw new Exception(string.Format("Error saving '{0}' Characterization: XML is incorrect.", config.Name), e.InnerException);
                else
                    throw new Exception(string.Format("Error saving '{0}' Characterization", config.Name), e);
            }
        }
        /// <summary>
        /// Validates this Policy against its characteization.
        /// Throws exception if invalid.
        /// </summary>
        /// <param name="characterization"></param>
        /// <param name="policyName"></param>
        /// <param name="characterizationName"></param>
        public void Validate(ITransientCharacterization characterization, string characterizationName, string policyName)
        {
            string messagePrefix = string.Format("Thermal Management Policy '{0}'", policyName);
            // Every zone must have a name and at least one sensor. The first zone that breaks a
            // rule throws, and the rest are not checked.
            if (ZonesList == null || ZonesList.Count == 0)
                throw new System.ComponentModel.DataAnnotations.ValidationException(
                    string.Format("{0} is missing Zones.", messagePrefix));
            ZonesList.Apply(zone =>
            {
                if (zone.ZoneName == null)
                    throw new System.ComponentModel.DataAnnotations.ValidationException(
                    string.Format("{0} has a Zone which is missing the Name", messagePrefix));
                if (zone.SensorsNames == null || zone.SensorsNames.Count == 0)
                    throw new System.ComponentModel.DataAnnotations.ValidationException(
                        string.Format("{0} has a Zone '{1}' which is missing Sensors", messagePrefix,zone.ZoneName));
            });
            var characterizationSources = characterization.ThermalSourceNames.Concat(characterization.GroupSourceNames);
            var policySources = this.Sources; // Policy has a summary of its sources.
            // Contains on these concatenated sequences is a linear scan each time. Both missing
            // lists are built with ToList so that Any and ToDelimited below do not re-run the
            // queries.
            var missingCharacterizationSources = policySources.Where(source => !characterizationSources.Contains(source)).ToList();
            var characterizationSensors = characterization.ThermalSensorNames.Concat(characterization.FrontSkinPointNames)
                                              .Concat(characterization.BackSkinPointNames);
            // The FrontSkin and BackSkin sensors are exempt because the characterization lists
            // skin points by their own names, not under these two names.
            var policySensors = SensorsList.Where(x => x.SensorName != "FrontSkin" && x.SensorName != "BackSkin").Select(x => x.SensorName);
            var missingCharacterizationSensors = policySensors.Where(sensor => !characterizationSensors.Contains(sensor)).ToList();
            // Both checks are collected before throwing, so one exception reports every invalid
            // source and sensor together.
            if (!missingCharacterizationSources.Any() && !missingCharacterizationSensors.Any()) return;
            string message = string.Format("{0} has invalid sources and/or thermal sensors that are not in the characterization '{1}'", messagePrefix,characterizationName);
            var innerMessage = new StringBuilder();
            if (missingCharacterizationSources.Any())
            {
                innerMessage.AppendFormat("Invalid Sources: {0}", missingCharacterizationSources.ToDelimited(", "));
                innerMessage.AppendLine();
            }
            if (missingCharacterizationSensors.Any())
            {
                innerMessage.AppendFormat("Invalid Thermal Sensors: {0}", missingCharacterizationSensors.ToDelimited(", "));
                innerMessage.AppendLine();
            }
            throw new System.ComponentModel.DataAnnotations.ValidationException(
               message, new System.ComponentModel.DataAnnotations.ValidationException(innerMessage.ToString()));
        }
        /// <summary>
        /// Validations this against only internal rules. Throws an exception if invalid.
        /// </summary>
        public void Validate()
        {
            if (ThrottleDevices == null)
                throw new System.ComponentModel.DataAnnotations.ValidationException(
                    "Missing ThrottleDecices section");
            if (ThrottleDevices.Count == 0)
                throw new System.ComponentModel.DataAnnotations.ValidationException(
                    "ThrottleDevices section is empty");
            ThrottleDevices.Apply(device =>
            {
                if (device.CDeviceName == null)
                    throw new System.ComponentModel.DataAnnotations.ValidationException(
                        "There is a ThrottleDevice with missing device name");
                if (device.ThrottleStates == null || device.ThrottleStates.Count == 0)
                    throw new System.ComponentModel.DataAnnotations.ValidationException(
                        string.Format("ThrottleDevice '{0}' has no ThrottleStates", device.CDeviceName));
                device.ThrottleStates.Apply(action =>
                {
                    if (action.ThrottleStateName == null)
                        throw new System.ComponentModel.DataAnnotations.ValidationException(
                            string.Format("ThrottleDevice '{0}' which has a ThermalAction which is missing the state name", device.CDeviceName));
                    // GetEffectedSources is called again on each check. An empty list is rejected
                    // as well as null.
                    if (action.Action.GetEffectedSources() == null || action.Action.GetEffectedSources().Count == 0)
                        throw new System.ComponentModel.DataAnnotations.ValidationException(
                            string.Format("ThermalManagementDevice '{0}' which has a state for '{1}' which has no EffectedSources", device.CDeviceName, action.ThrottleStateName));
                    action.Action.GetEffectedSources().Apply(effectedSource =>
                    {
                        if (effectedSource.Source == null)
                            throw new System.ComponentModel.DataAnnotations.ValidationException(
                                string.Format("ThermalManagementDevice '{0}' has a state for '{1}' which is missing the Source name", device.CDeviceName, action.ThrottleStateName));
                        // double.MinValue is taken to mean the MaxPower value was never set.
                        if (effectedSource.MaxPower == double.MinValue)
                            throw new System.ComponentModel.DataAnnotations.ValidationException(
                                string.Format("ThermalManagementDevice '{0}' which has a state for '{1}' which is missing the MaxPower value", device.CDeviceName, action.ThrottleStateName));
                    });
                });
                // State names must be unique within a device, because zones refer to a state by
                // device name and state name.
                if (device.ThrottleStates.Count != device.ThrottleStates.Select(action=>action.ThrottleStateName).Distinct().Count())
                    throw new System.ComponentModel.DataAnnotations.ValidationException(
                        string.Format("ThermalManagementDevice '{0}' which has multiple ThermalActions with the same state name", device.CDeviceName));
            });
        }

        #region Xml
        /// <summary>
        /// Call this privately for in lambdas
        /// </summary>
        /// <param name="thermalManagement"></param>
        /// <returns></returns>
        private static string ToXml(ThermalManagementPolicy thermalManagement)
        {
            //Remove any namespaces from anything being serialized
            var ns = new XmlSerializerNamespaces();
            // An empty prefix mapped to an empty namespace stops each serialized item from
            // carrying xmlns:xsi and xmlns:xsd attributes.
            ns.Add("", "");
            //Do the serializing
            XmlWriter xmlWriter = null;
            try
            {
                StringBuilder b = new StringBuilder();
                XmlWriterSettings settings = new XmlWriterSettings();
                // Omitting the declaration keeps WriteStartDocument from emitting one, and the
                // nested Serialize calls write none either.
                settings.OmitXmlDeclaration = true;
                settings.Indent = true;
                settings.NewLineChars = "\n";
                xmlWriter = XmlWriter.Create(b, settings);
                xmlWriter.WriteStartDocument();
                // The layout is a ThermalManagementPolicy root with Type="Android", holding
                // ThrottleDevices, Sensors and Zones in that order. FromXml reads these same
                // element names back.
                xmlWriter.WriteStartElement("ThermalManagementPolicy");
                xmlWriter.WriteAttributeString("Type", "Android");

                // Devices
                xmlWriter.WriteStartElement("ThrottleDevices");
                // Each item is serialized as its own document fragment onto the shared writer,
                // under a root name given here. This is why the lists are marked XmlIgnore and
                // written by hand.
                XmlSerializer deviceSerializer = new XmlSerializer(typeof(ThrottleDevice), new XmlRootAttribute("ThrottleDevice"));
                // The cast to the concrete type means every item must be a ThrottleDevice, Sensor
                // or Zone. Any other implementation of the interface throws InvalidCastException
                // during the save.
                foreach (ThrottleDevice device in thermalManagement.ThrottleDevices)
                    deviceSerializer.Serialize(xmlWriter, device, ns);
                xmlWriter.WriteEndElement();

                // Sensors
                xmlWriter.WriteStartElement("Sensors");
                XmlSerializer sensorSerializer = new XmlSerializer(typeof(Sensor), new XmlRootAttribute("Sensor"));
                foreach (Sensor sensor in thermalManagement.SensorsList)
                    sensorSerializer.Serialize(xmlWriter, sensor, ns);
                xmlWriter.WriteEndElement();

                // Zones
                xmlWriter.WriteStartElement("Zones");
                XmlSerializer zoneSerializer = new XmlSerializer(typeof(Zone), new XmlRootAttribute("Zone"));
                foreach (Zone zone in thermalManagement.ZonesList)
                    zoneSerializer.Serialize(xmlWriter, zone, ns);
                xmlWriter.WriteEndElement();

                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndDocument();
                // The writer buffers output, so it must be flushed before the StringBuilder holds
                // the full text.
                xmlWriter.Flush();
                var result = b.ToString();
                return result;
            }
            finally
            {
                // Closing the writer in finally releases it even when a serializer throws partway
                // through.
                if (xmlWriter != null) xmlWriter.Close();
            }
        }

        public string ToXml()
        {
            return ToXml(this);
        }

        public static ThermalManagementPolicy FromXml(string xml)
        {
            var result = new ThermalManagementPolicy();
            var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            // DTD processing is ignored and no resolver is set, so external entities and DTDs in
            // the loaded text are never fetched or expanded.
            XElement element = XElement.Load(XmlReader.Create(new StringReader(xml), readerSettings));

            // It there is no Devices element don't try to deserialize it
            // If there is no throttle devices element this will still load
            // because the TDT MAS WPF Controls depend on this
            var devices = element.Element("ThrottleDevices");
            if (devices != null)
            {
                var throttleDeviceSerializer = new XmlSerializer(typeof(ThrottleDevice), new XmlRootAttribute("ThrottleDevice"));
                foreach (var e in devices.Elements("ThrottleDevice"))
                    result.ThrottleDevices.Add((ThrottleDevice)throttleDeviceSerializer.Deserialize(e.CreateReader()));
            }
            var sensors = element.Element("Sensors");
            if (sensors != null)
            {
                var sensorSerializer = new XmlSerializer(typeof(Sensor), new XmlRootAttribute("Sensor"));
                foreach (var e in sensors.Elements("Sensor"))
                    result.SensorsList.Add((Sensor)sensorSerializer.Deserialize(e.CreateReader()));
            }
            var zones = element.Element("Zones");
            if (zones != null)
            {
                var zoneSerializer = new XmlSerializer(typeof(Zone), new XmlRootAttribute("Zone"));
                foreach (var e in zones.Elements("Zone"))
                    result.ZonesList.Add((Zone)zoneSerializer.Deserialize(e.CreateReader()));
            }
            return result;
        }

        #endregion  //Xml

        
        /// <summary>
        /// Deserializes from its native XML format.  This overrides the default DataFileModelBase.LoadModelInstance calling 
        /// the FromXml to deserialize instead of calling the DataFileModelBase.FromXml which deserializes using the XmlSerializer.
        /// The problem DataFileModelBase is that DataFileModelBase.FromXml wasn't designed for reading XML from multiple root 
        /// element serializers such as when the TM Policy serializes Devices, Sensors and Zones.
        /// </summary>
        /// <returns></returns>
        public static ThermalManagementPolicy LoadModelInstance(ConfigFile config)
        {
            try
            {
                //Here is the reason for this override: FromXml is used not DataFileModelBase.FromXml ("this" not to assume)
                //While DataFileModelBase.FromXml is called; its too difficult write its code for the TM Policy needs.
                return FromXml(config.LoadContents());
            }
            catch (Exception e)
            {
                // For XML errors the inner exception, when there is one, is kept as the cause. Any
                // other failure, such as a file read error, is passed on as the cause itself.
                if (e is XmlException || e.InnerException is XmlException || e is InvalidOperationException)
                    throw new Exception(string.Format("Error loading '{0}' Thermal Management Policy: XML is incorrect.", config.Name), e.InnerException ?? e);
                else
                    throw new Exception(string.Format("Error loading '{0}' Thermal Management Policy", config.Name), e);
            }
        }

        /// <summary>
        /// List of Sensors
        /// </summary>
        [XmlIgnore]
        public List<ISensor> SensorsList { get; set; }

        /// <summary>
        /// Removes a Sensor; removals Zone State Sensor Thresholds as needed
        /// </summary>
        /// <param name="sensor"></param>
        public void RemoveSensor(ISensor sensor)
        {
            SensorsList.Remove(sensor);
            // Sensor thresholds are keyed by name, so any threshold for this sensor's name is
            // removed from every zone state, even if another sensor shares that name.
            foreach (Zone zone in ZonesList)
                foreach (ZoneState zoneState in zone.ZoneStates)
                    zoneState.RemoveSensorThreshold(sensor.SensorName);
        }
        /// <summary>
        /// Answers a new Sensor
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public Sensor AddSensor(string name)
        {
            var itm = new Sensor { SensorName = name };
            this.SensorsList.Add(itm);
            return itm;
        }

        /// <summary>
        /// List of ThrottleDevices
        /// </summary>
        [XmlIgnore]
        public List<IThrottleDevice> ThrottleDevices { get; set; }

        /// <summary>
        /// Removes a Throttle Device; removes any Zone State pairs as needed
        /// </summary>
        /// <param name="device"></param>
        public void RemoveThrottleDevice(IThrottleDevice device)
        {
            ThrottleDevices.Remove(device);
            foreach (Zone zone in ZonesList)
            {
                foreach (ZoneState d in zone.ZoneStates)
                {
                    // Only the first pair that names this device is removed from each zone state.
                    if (d.DevicesStates.Exists(x => x.Device == device.CDeviceName))
                        d.DevicesStates.Remove(d.DevicesStates.Find(x => x.Device == device.CDeviceName));
                }
            }
        }
        /// <summary>
        /// Answers a new Throttle Device (added to ThrottleDevices)
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ThrottleDevice AddThrottleDevice(string name)
        {
            // The lowest unused ID is taken. For example, with IDs 0, 1 and 3 in use, the new
            // device gets 2. If every value below 1000000 were taken, the device would get 0 and
            // clash with an existing ID.
            var ids = ThrottleDevices.Select(x => x.CDeviceID);
            int usableId = 0;
            for (int i = 0; i < 1000000; i++)
            {
                if (ids.Contains(i)) continue;
                usableId = i;
                break;
            }
            var itm = new ThrottleDevice { CDeviceName = name, CDeviceID = usableId };
            ThrottleDevices.Add(itm);
            return itm;
        }


        /// <summary>
        /// List of Zones
        /// </summary>
        [XmlIgnore]
        public List<IZone> ZonesList { get; set; }

        /// <summary>
        /// Removes a Zone
        /// </summary>
        /// <param name="zone"></param>
        public void RemoveZone(IZone zone)
        {
            // Zones are not referenced by the other lists, so removing one needs no further
            // cleanup.
            ZonesList.Remove(zone);
        }
        /// <summary>
        /// Answers a new Zone
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public Zone AddZone(string name)
        {
            var itm = new Zone { ZoneName = name };
            this.ZonesList.Add(itm);
            return itm;
        }

        /// <summary>
        /// Renames a device in the Zone States
        /// </summary>
        /// <param name="args"></param>
        public void RenameDeviceInZones(ObjectRenamedEventArgs args)
        {
            foreach (Zone zone in ZonesList)
            {
                foreach (ZoneState zoneState in zone.ZoneStates)
                {
                    // Only the first pair with the old name is renamed in each zone state. The
                    // pair is replaced with a new DeviceStatePair rather than edited, and it keeps
                    // its state.
                    var i = zoneState.DevicesStates.FindIndex(x => x.Device == args.OldName);
                    if (i >= 0)
                    {
                        var state = zoneState.DevicesStates[i].State;
                        zoneState.DevicesStates[i] = new DeviceStatePair(args.NewName, state);
                    }
                }
            }
        }

        /// <summary>
        /// Updates zones if a state name has been changed
        /// </summary>
        public void ThrottleStateNameChanged(string device_name, string state_oldname, string state_newname)
        {
            foreach (Zone zone in ZonesList)
            {
                foreach (ZoneState zoneState in zone.ZoneStates)
                {
                    // Only the first pair for the device is checked. Its state is renamed only
                    // when it still holds the old state name.
                    DeviceStatePair pair = zoneState.DevicesStates.FirstOrDefault(x => x.Device == device_name);
                    if (pair != null && pair.State == state_oldname)
                    {
                        pair.State = state_newname;
                    }
                }
            }
        }


    }
}
