/*
 * Plain data that names a power source together with its maximum and minimum power values.
 */
using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement.DPTF;

namespace Intel.NORLAVEX.TTC.Models.ThermalManagement.DPTF
{
    public class Source : ISource
    {

        #region Properties

        public string Name { get; set; }

        public double MaxPower { get; set; }

        public double MinPower { get; set; }

        #endregion
    }
}
