using System;
using System.Collections.Generic;
using System.Linq;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;

namespace Intel.NORLAVEX.TTC.Models.Characterization
{
    public class DependentSource : IDependentSource
    {
        /// <summary>
        /// Coefficients whose magnitude is at or below this tolerance count as zero and are dropped
        /// by Copy.
        /// </summary>
        private const double EPSILON = 0.000001;

        public DependentSource()
        {
            SumPower = 0.0;
        }

        /// <summary>
        /// The name of the source.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The list of contributing sources for this source.
        /// </summary>
        public List<ContributingSource> ContributingSources { get; set; }

        /// <summary>
        /// The max power of this source, measured in W.
        /// </summary>
        public double SumPower { get; set; }

        /// <summary>
        /// This function gets the contributing sources of this source.
        /// </summary>
        /// <returns></returns>
        public List<IContributingSource> GetContributingSources()
        {
            // Callers always get a list, empty when no contributing sources were loaded.
            if (ContributingSources == null)
            {
                return new List<IContributingSource>();
            }
            return ContributingSources.Select(source => (IContributingSource)source).ToList();
        }

        /// <summary>
        /// This function shallow copies this source's information.
        /// </summary>
        /// <returns>The copied source.</returns>
        public IDependentSource Copy()
        {
            // The copy drops contributing sources with near-zero coefficients and gets a new list,
            // though the ContributingSource objects kept are shared with the original.
            return new DependentSource
            {
                Name = Name,
                SumPower = SumPower,
                ContributingSources = ContributingSources == null ? new List<ContributingSource>() : ContributingSources.Where(cs=>Math.Abs(cs.Coef)>EPSILON).ToList(),
            };
        }
    }
}
