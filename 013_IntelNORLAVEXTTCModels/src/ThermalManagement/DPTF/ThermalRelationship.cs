/*
 * Holds one sensor and its devices grouped by priority; the interface members expose the same list
 * and sensor as IEnumerable and ISensorInformation. AddDevice appends a name to the group with a
 * matching priority or creates that group, and RemoveDevice takes a name out of the first group
 * that holds it.
 */
using System.Collections.Generic;
using System.Linq;
using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement.DPTF;

namespace Intel.NORLAVEX.TTC.Models.ThermalManagement.DPTF
{
    public class ThermalRelationship: IThermalRelationship
    {
        public List<PriorityDevicesPair> DevicesByPriority { get; set; }
        IEnumerable<PriorityDevicesPair> IThermalRelationship.DevicesByPriority { get { return DevicesByPriority; } }

        public SensorInformation Sensor { get; set; }
        ISensorInformation IThermalRelationship.Sensor { get { return Sensor; } }

        public ThermalRelationship()
        {
            // Both members start non-null, so devices can be added and sensor fields set straight
            // after construction.
            DevicesByPriority = new List<PriorityDevicesPair>();
            Sensor = new SensorInformation();
        }

        public void AddDevice(string device_name, uint priority)
        {
            // Null groups are skipped. A name already present in another group is added again, so
            // a device can sit in several groups, where the manager gives it one shared
            // DeviceState.
            var dev_group = DevicesByPriority.FirstOrDefault(x => (x != null) && (x.Priority == priority));
            if (dev_group == null)
            {
                var new_group = new PriorityDevicesPair() { Priority = priority };
                new_group.Devices.Add(device_name);
                DevicesByPriority.Add(new_group);
            }
            else
            {
                dev_group.Devices.Add(device_name);
            }
        }

        public void RemoveDevice(string device_name)
        {
            // Only the first group containing the name is changed, and a group left empty stays in
            // DevicesByPriority.
            var dev_group = DevicesByPriority.FirstOrDefault( x => x.Devices.Contains(device_name));
            if (dev_group != null)
            {
                dev_group.Devices.Remove(device_name);
            }
        }
    }
}
