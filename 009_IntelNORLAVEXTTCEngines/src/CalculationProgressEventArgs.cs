/*
 * Carries progress data for engine events: a location type for trace-type changes, or a row time
 * in Step for time changes, with the other property left at its default.
 */
using Intel.NORLAVEX.TTC.Enums;
using Intel.NORLAVEX.TTC.Interfaces.Engine;
using System;

namespace Intel.NORLAVEX.TTC.Engines
{
    public class CalculationProgressEventArgs : EventArgs, ICalculationProgressEventArgs
    {
        public TransientTraceType TraceType { get; set; }

        public double Step { get; set; }

        public CalculationProgressEventArgs() { }

        public CalculationProgressEventArgs(TransientTraceType traceType) 
        {
            TraceType = traceType;
        }

        public CalculationProgressEventArgs(double time) 
        {
            Step = time;
        }
    }
}
