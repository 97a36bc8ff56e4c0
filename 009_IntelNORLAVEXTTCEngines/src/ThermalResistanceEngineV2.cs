using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Intel.NORLAVEX.Common.Extensions;
using Intel.NORLAVEX.Common.Interfaces;
using Intel.NORLAVEX.TTC.Enums;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.TTC.Interfaces.Engine;
using System.Collections.Generic;

namespace Intel.NORLAVEX.TTC.Engines
{
    /// <summary>
    /// NonShared gives each importer its own instance, so the per-run power state in the fields is
    /// not shared between consumers.
    /// </summary>
    [Export(typeof(ICalculationEngine))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ThermalResistanceEngineV2 : BaseCalculationEngine
    {
        /// <summary>
        /// Last seen power per source; a change against it starts a new step trace.
        /// </summary>
        private readonly Dictionary<string, double> CurrentPower = new Dictionary<string, double>();
        /// <summary>
        /// Step traces accumulate for the whole run and are superposed on every row, so cost per
        /// row grows with the number of power changes.
        /// </summary>
        private readonly List<PowerTrace> PowerTraces = new List<PowerTrace>();

        protected override string GetDisplayName()
        {
            return "Thermal Resistance V2";
        }

        protected override double Initialize()
        {
            var intializedTime = base.Initialize();
            // Both collections must be emptied per run, or steps from a previous profile would
            // keep adding heat.
            CurrentPower.Clear();
            PowerTraces.Clear();

            return intializedTime;
        }

        protected override double? DoPathCalculations(TransientTraceType locationType, string traceName,
                                              Interfaces.PowerProfile.IPowerProfileRow row, double deltaTime)
        {
            //* For each source...
            row.Sources.Apply(source =>
                {
                    //* Get the value of the power consumption on this row (i.e. instant)
                    double value = row.GetSourceValue(source) ?? 0;
                    double delta;

                    //* Determine if the power source has changed...
                    if (CurrentPower.ContainsKey(source))
                    {
                        //* Compute the difference in the power consumption (if any)
                        var lastValue = CurrentPower[source];
                        delta = value - lastValue;
                    }
                    else
                    {
                        //* Record "new" power source
                        delta = value;
                        // A source seen for the first time is a step from zero to its value.
                        CurrentPower.Add(source, value);
                    }

                    //* A **non-zero** delta implies a new power rating exists for this power source.

                    if (Math.Abs(delta) > double.Epsilon)
                    {
                        //* Update the power consumption by this source - old one will be REPLACED
                        CurrentPower.Remove(source);
                        // Remove then Add replaces the stored value; for a newly added source this
                        // rewrites the same value.
                        CurrentPower.Add(source, value);

                        //* Create a new power trace starting when this power change generation started
                        var pwr = new PowerTrace();
                        pwr.SourceName = source;
                        // Storing only the change lets traces superpose: 10 W then 6 W yields +10
                        // and -4 steps, totalling 6 W.
                        pwr.Power = delta;  // Remenber this is the "delta" (difference) between the irregular power consumption trace
                        // The step is dated at the previous row, since a row's power applies
                        // over the time step that ends at that row.
                        pwr.TimeStarted = row.Time - deltaTime;

                        PowerTraces.Add(pwr);
                    }
                });

            //*** At this point, we now have all the power traces ready for use...

            var timeConstants = TransientCharacterization.GetConstantPath(locationType, TransientConstantsType.TimeConstants, traceName);
            var thermalResistances = TransientCharacterization.GetConstantPath(locationType, TransientConstantsType.ThermalResistances, traceName);

            // Compute the change in temperature for each power trace
            var temperatureRise = 0.0;
            // Every trace is re-evaluated from its own start time each row, so deltaTime is not
            // used in this sum.
            PowerTraces.Apply(trace => {
                //* Get the "thermalResistance" value corresponding to this power source
                var thermalResistanceNode = GetNode(thermalResistances, trace.SourceName, locationType, TransientConstantsType.ThermalResistances);
                var timeConstantNode = GetNode(timeConstants, trace.SourceName, locationType, TransientConstantsType.TimeConstants);

                // Elapsed time is measured from the step start, not from the previous row.
                double elapsedTime = row.Time - trace.TimeStarted;
                double sigmaErr = 0;

                // Loop length comes from the time-constant node; the resistance node must have at
                // least as many entries.
                for (int i = 0, N = timeConstantNode.Count; i < N; ++i) {

                    //* Multiply each item with its equivalent time constant and sum it up.
                    sigmaErr += thermalResistanceNode[i] * (1 - Math.Exp(-elapsedTime / timeConstantNode[i]));
                }

                // A negative step lowers the rise, which is how power reductions cool the device.
                temperatureRise += (trace.Power * sigmaErr);
            });

            var steadyStateTemperature = temperatureRise + row.AmbientTemperature;

            // Result is absolute: ambient plus the summed response of all steps.
            return steadyStateTemperature;
        }
    }
}
