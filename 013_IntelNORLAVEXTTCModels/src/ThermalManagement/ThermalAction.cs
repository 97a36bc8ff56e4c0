/*
 * Links a platform thermal state to the sources it affects, and gives callers those sources as a
 * list of IEffectedSource.
 */
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement;
using Intel.NORLAVEX.TTC.Models.Characterization;
using System.Collections.Generic;
using System.Linq;

namespace Intel.NORLAVEX.TTC.Models.ThermalManagement
{
    public class ThermalAction : IThermalAction
    {
        public string PlatformThermalState { get; set; }
        public List<EffectedSource> EffectedSources { get; set; }

        public List<IEffectedSource> GetEffectedSources()
        {
            // Returns a new list on each call, so callers who change it do not alter
            // EffectedSources; a null list gives an empty result.
            if (EffectedSources != null)
                return EffectedSources.Cast<IEffectedSource>().ToList();
            return new List<IEffectedSource>();
        }

        public ThermalAction()
        {
            EffectedSources = new List<EffectedSource>();
        }
    }
}
