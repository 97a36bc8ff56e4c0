using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;

namespace Intel.NORLAVEX.TTC.Models.Characterization
{
    public class ThermalSource : IThermalSource
    {
        public ThermalSource()
        {
            EnergyStored = 0.0;
        }

        /// <summary>
        /// The name of the source.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The path to the energy or thermal source.
        /// </summary>
        [XmlIgnore]
        public string ConstantPathLocation { get; set; }

        /// <summary>
        /// The default thermal capacitor value (C/W), measured in J/C.
        /// </summary>
        public double DefaultThermalCapacitance { get; set; }

        /// <summary>
        /// The list of known thermal maps.
        /// </summary>
        public List<ThermalCapacitanceMap> ThermalCapacitanceMaps { get; set; }

        /// <summary>
        /// This value represents the amount of energy that this source currently has stored.
        /// (Power Out * Time in Seconds) = Joules.
        /// </summary>
        [XmlIgnore]
        public double EnergyStored { get; set; }

        /// <summary>
        /// This value represents the amount of "Wartage" that is being 
        /// given out by this source in that tick.
        /// </summary>
        [XmlIgnore]
        public double PowerOut { get; set; }

        /// <summary>
        /// A helper function to get list of the capacitance maps in ascending order.
        /// </summary>
        /// <returns></returns>
        public List<IThermalCapacitanceMap> GetThermalCapacitanceMaps()
        {
            // With no maps the result is empty and GetThermalCapacitance falls back to the default
            // value.
            if (ThermalCapacitanceMaps == null)
            {
                return new List<IThermalCapacitanceMap>();
            }
            // Sorted by temperature because the lookup below expects ascending order.
            var map = ThermalCapacitanceMaps.Select(item => (IThermalCapacitanceMap)item)
                .OrderBy(item => item.Temperature).ToList();
            return map;
        }

        /// <summary>
        /// Linear interpolation between the two nearest map points, clamped to the end values
        /// outside the mapped range. Example: points (20, 100) and (40, 200) at 30 give 0.5 × 100 +
        /// 100 = 150.
        /// </summary>
        public double GetThermalCapacitance(double temperature)
        {
            var th = GetThermalCapacitanceMaps();
            if (th.Count <= 0)
            {
                return DefaultThermalCapacitance;
            }
            if (temperature < th.First().Temperature)
            {
                return th.First().Capacitance;
            }
            if (temperature > th.Last().Temperature)
            {
                return th.Last().Capacitance;
            }
            // Inside the range both searches always find a point, since the first point is at or
            // below the temperature and the last is at or above it.
            var lower = th.Last(item => temperature >= item.Temperature);
            var upper = th.First(item => temperature <= item.Temperature);
            // Exact matches return early, which also keeps the division below from having a zero
            // denominator when lower and upper are the same point.
            if (temperature == lower.Temperature)
            {
                return lower.Capacitance;
            }
            if (temperature == upper.Temperature)
            {
                return upper.Capacitance;
            }

            var interpolation = (temperature - lower.Temperature) / (upper.Temperature - lower.Temperature);
            var result = (interpolation * (upper.Capacitance - lower.Capacitance)) + lower.Capacitance;
            return result;
        }

        public IThermalSource Copy()
        {
            var tsource = new ThermalSource();
            tsource.Name = Name;
            tsource.ConstantPathLocation = ConstantPathLocation;
            tsource.DefaultThermalCapacitance = DefaultThermalCapacitance;
            tsource.EnergyStored = EnergyStored;
            tsource.PowerOut = PowerOut;
            if (ThermalCapacitanceMaps != null)
            {
                // The copy gets a new sorted list, but the map objects are shared with the
                // original.
                tsource.ThermalCapacitanceMaps = ThermalCapacitanceMaps.Select(item => (ThermalCapacitanceMap)item)
                                            .OrderBy(item => item.Temperature)
                                            .ToList();
            }
            return tsource;
        }
    }
}
