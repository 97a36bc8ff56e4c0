/*
 * Runs a transient thermal step in which each thermal source stores energy instead of passing its
 * input straight through. Initialize empties every source's store. TimeStepInitialize turns each
 * source's last temperature rise over ambient into an output power, capped by what is stored.
 * DoPathCalculations then adds the step's net energy to the store and builds temperatures by
 * superposing every source's output power through thermal resistances. EnergyStored and PowerOut
 * on the source objects are the state these methods share, so path calculations read whatever
 * PowerOut TimeStepInitialize last set. Sensor traces named by a source's ConstantPathLocation are
 * skipped, because that source's own trace stands for them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Intel.NORLAVEX.Common.Interfaces;
using Intel.NORLAVEX.Common.Extensions;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.TTC.Enums;
using Intel.NORLAVEX.TTC.Models.Characterization;
using Intel.NORLAVEX.TTC.Interfaces.PowerProfile;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;


namespace Intel.NORLAVEX.TTC.Engines
{
    public class ConservationOfEnergyEngine : BaseCalculationEngine
    {
        #region Common engine methods
        protected override String GetDisplayName()
        {
            return "(Beta) Conservation of Energy";
        }

        protected override double Initialize()
        {
            double ret = base.Initialize();

            // Empties the store and output power of all sources so a run starts with no stored
            // energy; without this, values from an earlier run would carry into the first step.
            TransientCharacterization.GetThermalSources()
                .Apply(source =>
                    {
                        source.EnergyStored = 0;
                        source.PowerOut = 0;
                    });

            return ret;
        }

        /// <summary>
        /// Skips the initial temperature point for a temperature trace whose name is some source's
        /// ConstantPathLocation, since that location is reported through its ThermalSources trace
        /// instead.
        /// </summary>
        protected override void SetInitialTemperature(TransientTraceType locationType, double time, IPowerProfileRow row, String locationName)
        {
            // The power profile editor will create a trace for any sources in the thermal solution.
            // We don't want a temperature trace, though.
            if (locationType == TransientTraceType.ThermalSensors && HasEquivalentThermalSource(locationName))
            {
                return;
            }

            base.SetInitialTemperature(locationType, time, row, locationName);
        }

        /// <summary>
        /// Call BaseCalculationEngine.TimeStepInitialize(), then compute the output power of each source.
        /// </summary>
        protected override void TimeStepInitialize(double deltaTime, IPowerProfileRow row)
        {
            base.TimeStepInitialize(deltaTime, row);

            row.Sources.Apply(sourceName =>
                {
                    IThermalSource thermalSource = GetThermalSource(sourceName);
                    // The last point of the source's own trace, which is the temperature the
                    // previous step produced.
                    double temperature = (double)CalculatedResults.GetTraceSeries(TransientTraceType.ThermalSources, sourceName).Last().YValue;
                    // Resistances are looked up under ConstantPathLocation when it is set, else
                    // under the source's name, the same lookup DoPathCalculations uses.
                    ITransientConstantPath constantPath = TransientCharacterization.GetConstantPath(TransientTraceType.ThermalSources, TransientConstantsType.ThermalResistances, thermalSource.ConstantPathLocation ?? thermalSource.Name);
                    ITransientConstantNode constantNode = GetNode(constantPath, thermalSource.Name, TransientTraceType.ThermalSources, TransientConstantsType.ThermalResistances);
                    double coef = GetCoef(constantNode, row.Time);

                    // This uses the source's own resistance to ambient: at 45 degrees with 25
                    // ambient and a coefficient of 2, PowerOut is 10 W.
                    thermalSource.PowerOut = (temperature - row.AmbientTemperature) / coef;

                    // Make sure the output power is not more than the energy stored
                    double totalPower = thermalSource.PowerOut * deltaTime;
                    // Example: 10 W over a deltaTime of 0.5 gives 5 J; with only 3 J stored it is
                    // cut to 3 J, so PowerOut becomes 6 W. A source below ambient gets a negative
                    // PowerOut, which this cap leaves unchanged.
                    if (totalPower > thermalSource.EnergyStored)
                    {
                        totalPower = thermalSource.EnergyStored;
                    }
                    thermalSource.PowerOut = totalPower/deltaTime;
                });
        }
        #endregion
        protected override double? DoPathCalculations(TransientTraceType locationType, String traceName, IPowerProfileRow row, double deltaTime)
        {
            // This is the same skip as in SetInitialTemperature; null means no point is produced
            // for this trace.
            if (locationType == TransientTraceType.ThermalSensors && HasEquivalentThermalSource(traceName))
            {
                return null;
            }

            double temperatureRise = 0;

            if (locationType == TransientTraceType.ThermalSources)
            {
                string sourceName = traceName;
                IThermalSource source = GetThermalSource(sourceName);
                ITransientConstantPath thermalResistances = TransientCharacterization.GetConstantPath(locationType, TransientConstantsType.ThermalResistances, source.ConstantPathLocation ?? source.Name);
                // Net energy for the step: an input of 8 W against a PowerOut of 6 W over 0.5
                // gives 1 J, which is added to the store.
                double energyIn = (GetSourceValue(row, sourceName, null, null) - source.PowerOut) * deltaTime;
                source.EnergyStored += energyIn;

                // Sums every source in the row, this source included, each weighted by its
                // resistance to this source's location.
                row.Sources
                    .Apply(otherSource =>
                    {
                        IThermalSource thermalOtherSource = GetThermalSource(otherSource);
                        ITransientConstantNode thermalResistanceNode = GetNode(thermalResistances, thermalOtherSource.Name, locationType, TransientConstantsType.ThermalResistances);
                        double thermalResistance = GetCoef(thermalResistanceNode, row.Time);
                        temperatureRise += thermalOtherSource.PowerOut * thermalResistance;
                    });

                double lastHeatSourceYValue = (double)CalculatedResults.GetTraceSeries(locationType, traceName).Last().YValue;
                // The result is ambient plus the superposed rise plus the stored-energy term, with
                // capacitance taken at the previous temperature: 25 ambient, a 12 rise, 1 J and a
                // capacitance of 0.5 give 39.
                double ret = row.AmbientTemperature + temperatureRise + energyIn / source.GetThermalCapacitance(lastHeatSourceYValue);

                return ret;
            }
            else
            {
                // Sensors get a plain superposition of the sources' output powers, with no storage
                // term of their own.
                ITransientConstantPath thermalResistances = TransientCharacterization.GetConstantPath(locationType, TransientConstantsType.ThermalResistances, traceName);
                row.Sources
                    .Apply(sourceName =>
                    {
                        IThermalSource source = GetThermalSource(sourceName);
                        ITransientConstantNode thermalResistanceNode = GetNode(thermalResistances, sourceName, locationType, TransientConstantsType.ThermalResistances);
                        double thermalResistance = GetCoef(thermalResistanceNode, row.Time);
                        temperatureRise += source.PowerOut * thermalResistance;
                    });
            }

            return row.AmbientTemperature + temperatureRise;

        }
        #region Private methods
        /// <summary>
        /// Matches only on ConstantPathLocation, so a sensor named like a source's Name is still
        /// calculated.
        /// </summary>
        bool HasEquivalentThermalSource(string traceName)
        {
            return TransientCharacterization.GetThermalSources().Any(item => item.ConstantPathLocation == traceName);
        }
        #endregion
    }

}
