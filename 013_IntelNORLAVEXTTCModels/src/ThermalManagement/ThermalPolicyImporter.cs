/*
 * Builds a ThermalManagementPolicy from two XML documents, one describing sensors and zones and
 * one describing throttling devices. ImportXML reads ConfigFileVersion from the thermalconfig root
 * of the sensor document and picks the pair of handlers registered for that version in a static
 * table, which holds only "2.5". The sensor handler must run before the throttle handler, because
 * the throttle step finds zones in policy.ZonesList by ID and appends device pairs to their
 * states. Every handler fills the policy passed to it in place. A separate pair of private parsers
 * reads a layout nested under PlatformInfo, Zones and ThermalThrottleConfig, using explicit
 * XElement casts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml.Linq;
using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement;
using Intel.NORLAVEX.Common.Utilities;

namespace Intel.NORLAVEX.TTC.Models.ThermalManagement
{
    public class ThermalPolicyImporter
    {
        /// <summary>
        /// Groups the sensor handler and the throttle handler for a single config version, so
        /// ImportXML can run both after one lookup.
        /// </summary>
        private class ImportDelegates
        {
            public ImportXMLDelegate ImportSensorsXml { get; set; }
            public ImportXMLDelegate ImportThrottleXML { get; set; }
        }

        /// <summary>
        /// Handlers return nothing; they write into the policy object they are given, so both
        /// handlers for a version share one policy.
        /// </summary>
        public delegate void ImportXMLDelegate(XDocument doc, ThermalManagementPolicy policy);
        /// <summary>
        /// Keys are compared against the exact text of ConfigFileVersion with the default string
        /// comparer, so " 2.5" or "2.50" would not match "2.5".
        /// </summary>
        private static Dictionary<String, ImportDelegates> _VersionImports;

        /// <summary>
        /// The static constructor runs once, before the first call to ImportXML, so the table is
        /// always filled when it is read.
        /// </summary>
        static ThermalPolicyImporter()
        {
            _VersionImports = new Dictionary<String, ImportDelegates>();
            _VersionImports.Add("2.5", new ImportDelegates()
            {
                ImportSensorsXml = ImportSensorsXml25,
                ImportThrottleXML = ImportThrottleXml25
            });
        }

        /// <summary>
        /// Only the sensor document's version is checked; the throttle document is handed to the
        /// same version's handler without any check of its own. A missing root, a missing version
        /// element or an unknown version each throws a plain Exception before any handler runs.
        /// </summary>
        public static ThermalManagementPolicy ImportXML(XDocument sensor, XDocument throttle)
        {
            ThermalManagementPolicy policy = new ThermalManagementPolicy();
            // On an XDocument, Element returns the root only when it is named exactly
            // thermalconfig with no namespace; any other root gives null here.
            XElement rootElem = sensor.Element("thermalconfig");
            if (rootElem == null)
                throw new Exception("Root XML tag should be thermalconfig");

            XElement configVersion = rootElem.Element("ConfigFileVersion");
            if (configVersion == null)
                throw new Exception("Couldn't find ConfigFileVersion in the given files");

            if (_VersionImports.ContainsKey(configVersion.Value))
            {
                // Sensors first: the throttle handler looks up zones created here by ZoneID, so
                // reversing these two calls would leave the zone states without device pairs.
                _VersionImports[configVersion.Value].ImportSensorsXml(sensor, policy);
                _VersionImports[configVersion.Value].ImportThrottleXML(throttle, policy);
            }
            else
                throw new Exception("Version " + configVersion.Value + " does not have an ImportXML handler");

            return policy;
        }

        /// <summary>
        /// Every zone gets the same list of state names, read once from PlatformThermalStates, so
        /// states line up by index across zones. Millisecond values are converted to seconds.
        /// Sensors are appended to the existing policy.SensorsList, which must already exist.
        /// </summary>
        private static void ImportSensorsXml(XDocument doc, ThermalManagementPolicy policy)
        {
            policy.ZonesList = new List<IZone>();

            // Prepinting list of thermal states. To be added to each zone to make all zones consistent
            List<string> tTSeverityList = new List<string>();

            // Collects every string element under any PlatformThermalStates under any
            // PlatformInfo, in document order; that order becomes the state order of each zone.
            foreach (XElement tTStatesStringsNode in doc.Descendants("PlatformInfo").Descendants("PlatformThermalStates").Descendants("string"))
            {
                tTSeverityList.Add((string)tTStatesStringsNode);
            }

            foreach (XElement zonesNode in doc.Descendants("Zones").Descendants("Zone"))
            {
                Zone zone = new Zone();

                // Relies on a newly built Zone already holding a ZoneStates collection to add to.
                foreach (String ztss in tTSeverityList)
                {
                    zone.ZoneStates.Add(new ZoneState() { Name = ztss });
                }

                // If several ZoneID elements appear, the last one wins; if none appears, ZoneID
                // keeps its default. The explicit int cast throws FormatException on non-numeric
                // text.
                foreach (XElement zoneIDNode in zonesNode.Descendants("ZoneID"))
                {
                    zone.ZoneID = (int)zoneIDNode;
                }

                foreach (XElement zoneNameNode in zonesNode.Descendants("ZoneName"))
                {
                    zone.ZoneName = (string)zoneNameNode;
                }

                foreach (XElement supportsUEventNode in zonesNode.Descendants("SupportsUEvent"))
                {
                    zone.SupportsUEvent = (int)supportsUEventNode;
                }

                foreach (XElement sensorLogicNode in zonesNode.Descendants("SensorLogic"))
                {
                    zone.SensorLogic = (int)sensorLogicNode;
                }

                foreach (XElement debounceIntervalNode in zonesNode.Descendants("DebounceInterval"))
                {
                    // The value is in milliseconds: 500 becomes 0.5.
                    zone.DebounceInterval = (double)((int)debounceIntervalNode)*0.001;
                }

                // The nth int under PollDelays goes to the nth state. Extra values beyond the
                // state count are ignored, and states with no matching value keep their PollDelay
                // unchanged.
                Int32 pdIndex = 0;
                foreach (XElement pollDelaysNode in zonesNode.Descendants("PollDelays").Descendants("int"))
                {
                    if (pdIndex < zone.ZoneStates.Count)
                    {
                        zone.ZoneStates[pdIndex].PollDelay = (double)((int)pollDelaysNode) * 0.001;
                        pdIndex++;
                    }
                }

                foreach (XElement sensorsNode in zonesNode.Descendants("Sensors"))
                {
                    foreach (XElement sensorNode in sensorsNode.Descendants("Sensor"))
                    {
                        Sensor sensor = new Sensor();

                        foreach (XElement sensorIDNode in sensorNode.Descendants("SensorID"))
                        {
                            sensor.SensorID = (int)sensorIDNode;
                        }

                        foreach (XElement sensorNameNode in sensorNode.Descendants("SensorName"))
                        {
                            sensor.SensorName = (string)sensorNameNode;
                        }

                        foreach (XElement sensorPathNode in sensorNode.Descendants("SensorPath"))
                        {
                            sensor.SensorPath = (string)sensorPathNode;
                        }

                        foreach (XElement inputTempNode in sensorNode.Descendants("InputTemp"))
                        {
                            sensor.InputTemp = (string)inputTempNode;
                        }

                        foreach (XElement inputTempNode in sensorNode.Descendants("HighTemp"))
                        {
                            sensor.HighTemp = (string)inputTempNode;
                        }

                        foreach (XElement inputTempNode in sensorNode.Descendants("LowTemp"))
                        {
                            sensor.LowTemp = (string)inputTempNode;
                        }

                        Int32 spIndex = 0;
                        // Thresholds map to states by position, as poll delays do. With three
                        // states and values 40000 and 45000, state 0 gets (name, 40), state 1 gets
                        // (name, 45), and state 2 gets nothing for this sensor.
                        foreach (XElement sensorThresholdsNode in sensorNode.Descendants("Thresholds").Descendants("int"))
                        {
                            if (spIndex < zone.ZoneStates.Count)
            {
                                zone.ZoneStates[spIndex].SensorsThresholds.Add(new SensorThresholdPair(sensor.SensorName, (double)((int)sensorThresholdsNode)*0.001));
                                spIndex++;
            }
                        }

                        // A sensor is added to the policy only once per SensorName, and the first
                        // one seen keeps its fields. Its thresholds are still recorded in every
                        // zone that lists it.
                        if (policy.SensorsList.FirstOrDefault(x => x.SensorName == sensor.SensorName) == null)
                        {
                            policy.SensorsList.Add(sensor);
                        }
                        
                    }
                }

                policy.ZonesList.Add(zone);
            }
        }

        /// <summary>
        /// Appends one ThrottleDevice to the existing policy.ThrottleDevices for each
        /// ContributingDeviceInfo found. This layout links no devices to zones.
        /// </summary>
        private static void ImportThrottleXml(XDocument doc, ThermalManagementPolicy policy)
        {
            

            foreach (XElement throttlePolicyNode in doc.Descendants("ThermalThrottleConfig"))
            {
                foreach (XElement coolingDevicesNode in throttlePolicyNode.Descendants("CoolingDevices"))
                {
                    foreach (XElement contributingDevicesInfoNode in coolingDevicesNode.Descendants("ContributingDeviceInfo"))
                    {
                        ThrottleDevice throttleDevice = new ThrottleDevice();

                        foreach (XElement CDeviceIDNode in contributingDevicesInfoNode.Descendants("CDeviceID"))
                        {
                            throttleDevice.CDeviceID = (int)CDeviceIDNode;
                        }

                        foreach (XElement CDeviceNameNode in contributingDevicesInfoNode.Descendants("CDeviceName"))
                        {
                            throttleDevice.CDeviceName = (string)CDeviceNameNode;
                        }

                        foreach (XElement CDeviceClassPathNode in contributingDevicesInfoNode.Descendants("CDeviceClassPath"))
                        {
                            throttleDevice.CDeviceClassPath = (string)CDeviceClassPathNode;
                        }

                        foreach (XElement CDeviceThrottlePathNode in contributingDevicesInfoNode.Descendants("CDeviceThrottlePath"))
                        {
                            throttleDevice.CDeviceThrottlePath = (string)CDeviceThrottlePathNode;
                        }

                        policy.ThrottleDevices.Add(throttleDevice);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces SensorsList and ZonesList, then builds each zone's states from its PollDelay
        /// children. Element reads only direct children, so a missing child leaves that property at
        /// its default. int.Parse and double.Parse throw on text they cannot parse.
        /// </summary>
        private static void ImportSensorsXml25(XDocument doc, ThermalManagementPolicy policy)
        {
            // Its length is the prefix cut from each poll delay element's name to give the state
            // name.
            string PollDelayString = "Delay";
            XElement root = doc.Root;
            // Returning here leaves SensorsList and ZonesList as they were.
            if (root == null)
                return;

            policy.SensorsList = new List<ISensor>();

            // Descendants finds Sensor elements at any depth. Sensors are not deduplicated here,
            // so a repeated name gives two entries.
            foreach (var elem in root.Descendants("Sensor"))
            {
                var sensor = new Sensor();
                var elemTmp = elem.Element("SensorName");
                if (elemTmp != null)
                    sensor.SensorName = elemTmp.Value;
                elemTmp = elem.Element("SensorPath");
                if (elemTmp != null)
                    sensor.SensorPath = elemTmp.Value;

                elemTmp = elem.Element("InputTemp");
                if (elemTmp != null)
                    sensor.InputTemp = elemTmp.Value;

                elemTmp = elem.Element("HighTemp");
                if (elemTmp != null)
                    sensor.HighTemp = elemTmp.Value;

                elemTmp = elem.Element("LowTemp");
                if (elemTmp != null)
                   sensor.LowTemp = elemTmp.Value;

                elemTmp = elem.Element("UEventDevPath");
                if (elemTmp != null)
                    sensor.UEventDevPath = elemTmp.Value;

                policy.SensorsList.Add(sensor);
            }

            policy.ZonesList = new List<IZone>();
            foreach (var elem in root.Descendants("Zone"))
            {
                var zone = new Zone();
                XElement elemTmp;

                elemTmp = elem.Element("ZoneID");
                if (elemTmp != null)
                    zone.ZoneID = int.Parse(elemTmp.Value);

                elemTmp = elem.Element("ZoneName");
                if (elemTmp != null)
                    zone.ZoneName = elemTmp.Value;

                elemTmp = elem.Element("SupportsUEvent");
                if (elemTmp != null)
                    zone.SupportsUEvent = int.Parse(elemTmp.Value);

                
                elemTmp = elem.Element("DebounceInterval");
                if (elemTmp != null)
                    zone.DebounceInterval = double.Parse(elemTmp.Value)*0.001;

                // The zone is added before its states are filled; the list holds the same object,
                // so the later changes show through it.
                policy.ZonesList.Add(zone);
                
                // Replaces any ZoneStates collection the Zone constructor made. zone.ZoneStates
                // and zoneStates are the same collection from here on.
                var zoneStates = new System.Collections.ObjectModel.ObservableCollection<IZoneState>();

                zone.ZoneStates = zoneStates;


                // Holds one list per ZoneThreshold child, each with a pair for every SensorAttrib
                // of the zone.
                var zoneThresholdsList = new List<List<SensorThresholdPair>>();

                // read pollDelays and build array of ZoneStates

                XElement pollDelay = elem.Element("PollDelay");
                // Without a PollDelay element, the zone has no states and its ZoneThreshold is
                // never read.
                if (pollDelay != null)
                {
                    foreach (var pollElem in pollDelay.Elements())
                    {
                        var zoneState = new ZoneState();
                        // Removes the first five characters whatever they are: DelayNormal gives
                        // Normal, and Delay gives an empty name. An element name shorter than five
                        // characters throws ArgumentOutOfRangeException.
                        string zoneStateName = pollElem.Name.LocalName.Remove(0, PollDelayString.Length);
                        if (String.IsNullOrEmpty(zoneStateName))
                        {
                            // Passes the names of the states added so far, along with the base
                            // "State", for an element named only Delay.
                            zoneStateName = StringUtils.PickNewName(zone.ZoneStates.Select(x => x.Name), "State");
                        }
                        zoneState.Name = zoneStateName;
                        zoneState.PollDelay = double.Parse(pollElem.Value)*0.001;

                        zoneStates.Add(zoneState);
                    }

                    XElement zoneThresholds = elem.Element("ZoneThreshold");
                    if (zoneThresholds != null)
                    {
                        // Each ZoneThreshold child is one state's threshold, applied to every
                        // sensor of the zone. With sensors A and B and values 50000 and 60000,
                        // this gives [(A,50),(B,50)] and [(A,60),(B,60)].
                        foreach (var thresh in zoneThresholds.Elements())
                        {
                            var thresholdsPair = new List<SensorThresholdPair>();

                            // Reads SensorAttrib from the zone element, not from thresh, so the
                            // same sensor names are reused for every threshold value.
                            foreach (var attribElem in elem.Elements("SensorAttrib"))
                            {
                                var element = attribElem.Element("SensorName");
                                if (element != null)
                                {
                                    var thresholdPair = new SensorThresholdPair(element.Value, double.Parse(thresh.Value)*0.001);
                                    thresholdsPair.Add(thresholdPair);
                                }
                            }
                            zoneThresholdsList.Add(thresholdsPair);
                        }
                    }
                    // Pairs states and threshold lists by index up to the shorter count. Extra
                    // states keep whatever SensorsThresholds they were created with.
                    for (int i = 0; i < zoneStates.Count && i < zoneThresholdsList.Count; i++)
                    {
                        zoneStates[i].SensorsThresholds = zoneThresholdsList[i];
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds ThrottleDevices, then adds a device pair to every state of each zone listed
        /// under ZoneThrottleInfo. This depends on ZonesList and ZoneStates filled by
        /// ImportSensorsXml25.
        /// </summary>
        private static void ImportThrottleXml25(XDocument doc, ThermalManagementPolicy policy)
        {
            // The device list is reset before the null-root check, so a document without a root
            // still leaves an empty list.
            policy.ThrottleDevices = new List<IThrottleDevice>();
            XElement root = doc.Root;
            if (root == null)
                return;
            // Reads only direct children of the root, unlike the sensor import's Descendants.
            foreach (var thDev in root.Elements("ContributingDeviceInfo"))
            {
                var throttleDev = new ThrottleDevice();

                var elemTMp = thDev.Element("CDeviceName");
                if (elemTMp != null)
                    throttleDev.CDeviceName = elemTMp.Value;

                elemTMp = thDev.Element("CDeviceID");
                if (elemTMp != null)
                    throttleDev.CDeviceID = int.Parse(elemTMp.Value);

                elemTMp = thDev.Element("CDeviceClassPath");
                if (elemTMp != null)
                    throttleDev.CDeviceClassPath = elemTMp.Value;

                elemTMp = thDev.Element("CDeviceThrottlePath");
                if (elemTMp != null)
                    throttleDev.CDeviceThrottlePath = elemTMp.Value;

                policy.ThrottleDevices.Add(throttleDev);
            }

            // Unknown zone IDs and unknown device IDs are skipped without error. With duplicate
            // IDs, FirstOrDefault takes the first match. The as cast gives null for an IZone that
            // is not a Zone, which also skips it.
            foreach (XElement zone in root.Elements("ZoneThrottleInfo"))
            {
                XElement zoneIdElem = zone.Element("ZoneID");
                if (zoneIdElem != null)
                {
                    int zone_id = int.Parse(zoneIdElem.Value);
                    var policyZone = policy.ZonesList.FirstOrDefault(x => x.ZoneID == zone_id) as Zone;
                    if (policyZone != null)
                    {
                        var zoneCritShutdownElem = zone.Element("CriticalShutDown");
                        if (zoneCritShutdownElem != null)
                        {
                            // Parsed as an integer; non-numeric text throws FormatException.
                            policyZone.CriticalShutdown = int.Parse(zoneCritShutdownElem.Value);
                        }

                        foreach (var cDeviceInfo in zone.Elements("CoolingDeviceInfo"))
                        {
                            XElement deviceIdElem = cDeviceInfo.Element("CoolingDevId");
                            if (deviceIdElem != null)
                            {
                                int device_id = int.Parse(deviceIdElem.Value);
                                // Matches on the CDeviceID parsed above; a device that had no
                                // CDeviceID element keeps the default ID and can still match that
                                // value.
                                var throttleDev = policy.ThrottleDevices.FirstOrDefault(x => x.CDeviceID == device_id) as ThrottleDevice;
                                if (throttleDev != null)
                                {
                                    string devName = throttleDev.CDeviceName;

                                    // The foreach casts each IZoneState to ZoneState, which throws
                                    // InvalidCastException for any other implementation. A device
                                    // listed twice for a zone adds two pairs to each state.
                                    if (policyZone.ZoneStates != null)
                                        foreach (ZoneState state in policyZone.ZoneStates)
                                        {
                                            // Each state gets a pair for every matching cooling
                                            // device. The device state is left as an empty string.
                                            state.DevicesStates.Add(new DeviceStatePair(devName, ""));
                                        }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
