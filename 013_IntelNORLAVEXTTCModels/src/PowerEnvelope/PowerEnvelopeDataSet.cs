/*
 * A behaviour-free record that ties an envelope trace type, transient type, trace name and results
 * type to a list of data points.
 */
using System.Collections.Generic;
using Intel.NORLAVEX.Common;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.TTC.Enums;
using Intel.NORLAVEX.TTC.Interfaces;
using Intel.NORLAVEX.TTC.Interfaces.PowerProfile;
using Intel.NORLAVEX.TTC.Models.PowerProfile;

namespace Intel.NORLAVEX.TTC.Models.PowerEnvelope
{
    public class PowerEnvelopeDataSet
    {
        public EnvelopeTraceType EnvelopeType;
        public TransientTraceType TransientType;
        public string TraceName;
        /// <summary>
        /// Starts as null; callers must create the list before adding points.
        /// </summary>
        public List<DataPoint> TraceData;
        public TimeToResultsType TimeToResultsType;
    }
}
