/*
 * Describes one temperature threshold of a power envelope: its name, limit temperature, the
 * maximum sustainable power found for it, the traces it covers and its projected steady-state
 * temperatures. Trace names are derived from the threshold name. Equality and hashing use the name
 * alone, so sets and dictionaries treat two thresholds with the same name as one.
 */
using System.Collections.Generic;

namespace Intel.NORLAVEX.TTC.Models.PowerEnvelope
{
    using Intel.NORLAVEX.TTC.Enums;

    public class PowerEnvelopeThreshold
    {
        
        private const string STEADY_STATE_SUSTAINABLE_SUFFIX = " temp - steady state";
        private const string STEADY_STATE_LIMITED_SUFFIX = " temp - skin/SoC limited";
        
        public TransientTraceType TraceType;
        public readonly string ThresholdName;
        public double ThresholdTemperature;
        public double MaxSustainablePowerLevel;
        public HashSet<string> ThresholdTraces;
        public ProjectedSteadyStateTemps ProjectedSteadyState;
        public bool TrackSteadyStateTempOnly;

        public PowerEnvelopeThreshold(string name)
        {
            ThresholdName = name;
            ThresholdTraces = new HashSet<string>();
        }

        

        /// <summary>
        /// Shortens the name by replacing "Soc Tj Max" with "SoC". For example, "Soc Tj Max" gives
        /// the sustained trace "SoC - sustained" and the limited trace "SoC - skin/SoC limited".
        /// The match is case-sensitive.
        /// </summary>
        public string AggregateTraceName
        {
            get
            {
                return ThresholdName.Replace("Soc Tj Max", "SoC");
            }
        }

        public string SustainedTraceName
        {
            get
            {
                return AggregateTraceName + " - sustained";
            }
        }

        public string LimitedTraceName
        {
            get
            {
                return AggregateTraceName + " - skin/SoC limited";
            }
        }

        #region Equals & Hashcode

        protected bool Equals(PowerEnvelopeThreshold other)
        {
            return string.Equals(ThresholdName, other.ThresholdName);
        }

        public override int GetHashCode()
        {
            return ThresholdName != null ? ThresholdName.GetHashCode() : 0;
        }

        /// <summary>
        /// An object of a derived type never equals a PowerEnvelopeThreshold, because the runtime
        /// types must match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((PowerEnvelopeThreshold)obj);
        }

        #endregion
    }
}
