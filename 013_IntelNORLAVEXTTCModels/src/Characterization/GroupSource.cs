/*
 * Holds a named set of thermal sources, which IGroupSource callers see as a read-only enumerable
 * over the same list.
 */
using System.Collections.Generic;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;

namespace Intel.NORLAVEX.TTC.Models.Characterization
{
    public class GroupSource : IGroupSource
    {
        public string Name { get; set; }
        public List<ThermalSource> ThermalSources { get; set; }

        IEnumerable<IThermalSource> IGroupSource.ThermalSources { get { return ThermalSources; } }

        public GroupSource()
        {
            ThermalSources = new List<ThermalSource>();
        }

        public IGroupSource Copy()
        {
            var tsource = new GroupSource();
            tsource.Name = Name;
            // The copy gets its own list, but the entries are the same ThermalSource instances, so
            // a change to a source in the copy also shows in the original.
            tsource.ThermalSources.AddRange(ThermalSources);
            return tsource;
        }
    }
}
