using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.Common.Models;

namespace Intel.NORLAVEX.TTC.Models
{
    /// <summary>
    /// This class contains all the required inputs needed to perform a thermal simulation
    /// </summary>
    public class ThermalSimulation
    {
        /// <summary>
        /// Holds references only; nothing here checks that the three inputs are set.
        /// </summary>
        public ITransientCharacterization Characterization { get; set; }
        public ConfigFile PowerProfile { get; set; }
        public ConfigFile ThermalManagementPolicy { get; set; }
    }
}
