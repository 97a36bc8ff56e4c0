/*
 * Plain property bag describing one thermal sensor, with its input, high and low temperatures kept
 * as strings rather than numbers.
 */
using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement;

namespace Intel.NORLAVEX.TTC.Models.ThermalManagement
{
    public class Sensor : ISensor
    {
        public int SensorID { get; set; }
        public string SensorName { get; set; }
        public string SensorPath { get; set; }
        public string InputTemp { get; set; }
        public string HighTemp { get; set; }
        public string LowTemp { get; set; }
        public string UEventDevPath { get; set; }
    }
}
