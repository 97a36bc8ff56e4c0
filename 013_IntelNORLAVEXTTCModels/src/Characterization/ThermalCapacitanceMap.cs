/*
 * One temperature and capacitance pair; ThermalSource sorts these by temperature and interpolates
 * linearly between them.
 */
using Intel.NORLAVEX.TTC.Interfaces.Characterization;

namespace Intel.NORLAVEX.TTC.Models.Characterization
{
    public class ThermalCapacitanceMap : IThermalCapacitanceMap
    {
        public double Capacitance { get; set; }

        public double Temperature { get; set; }
    }
}
