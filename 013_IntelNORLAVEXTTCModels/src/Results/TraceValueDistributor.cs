/*
 * Fans each trace value out to every registered target, so several consumers can receive the same
 * stream through one IThermalTraceValueTarget.
 */
using Intel.NORLAVEX.TTC.Enums;
using Intel.NORLAVEX.TTC.Interfaces.Engine;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Intel.NORLAVEX.TTC.Models.Results
{
    /// <summary>
    /// Sends trace values to all targets
    /// </summary>
    public class TraceValueDistributor : IThermalTraceValueTarget
    {
        private readonly List<IThermalTraceValueTarget> _targets;
        public TraceValueDistributor()
        {
            _targets = new List<IThermalTraceValueTarget>();
        }

        public void AddTarget(IThermalTraceValueTarget target)
        {
            // There is no duplicate check, so a target added twice receives each value twice.
            _targets.Add(target);
        }

        #region IThermalTraceValueTarget

        public void SetTraceValue(TransientTraceType traceType, double time, double temperature, string traceName = null)
        {
            // Targets are called in the order they were added; an exception from one stops the
            // rest from receiving that value.
            foreach (var target in _targets)
            {
                target.SetTraceValue(traceType, time, temperature, traceName);
            }
        }

        #endregion


    }
}
