/*
 * Carries the trace type and calculated results for a trace-selection change event; both start
 * unset.
 */
using Intel.NORLAVEX.TTC.Enums;
using Intel.NORLAVEX.TTC.Interfaces.Results;
using System;

namespace Intel.NORLAVEX.TTC.Models
{
    public class TransientTraceIsSelectedChangedEventArgs : EventArgs
    {
        public TransientTraceType TraceType { get; set; }
        public ICalculatedResults CalculatedResults { get; set; }

        public TransientTraceIsSelectedChangedEventArgs() { }
    }
}
