using System;
using System.Diagnostics.CodeAnalysis;
using Intel.NORLAVEX.Common.Extensions;
using Intel.NORLAVEX.TTC.Enums;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;

namespace Intel.NORLAVEX.TTC.Engines
{
    /// <summary>
    /// Staged engine: each source keeps up to six stage temperatures, and each stage relaxes
    /// independently toward power times its resistance.
    /// </summary>
    public class ThermalResistanceEngineV3 : BaseCalculationEngine
    {
        private Models.TemperatureDictionary PreviousTemps;

        protected override string GetDisplayName()
        {
            return "(Beta) Thermal Resistance V3";
        }

        protected override double Initialize()
        {
            var intializedTime = base.Initialize();
            // Six slots cover the highest model order; first- and second-order models use only the
            // first one or three.
            PreviousTemps = new Models.TemperatureDictionary(6);

            return intializedTime;
        }

        public override bool CanPrimeSourceTemperatures()
        {
            return true;
        }

        /// <summary>
        /// Copies the first six values, so temperatures must hold at least six entries. The copy
        /// keeps later changes by the caller out of the stored state.
        /// </summary>
        public override void PrimeSourceTemperature(TransientTraceType traceType, string traceName, string sourceName, double[] temperatures)
        {
            double[] prevTemps = new double[6];

            for (int i = 0; i < prevTemps.Length; ++i)
            {
                prevTemps[i] = temperatures[i];
            }

            PreviousTemps.SetValues(traceType, traceName, sourceName, prevTemps);
        }

        protected double CalculateNextTempForTrace(double deltaTime, double[] previousTemps, int tempIndex, double power, double thermalCoef, double timeCoef)
        {
            //* result is the source-destination temperature rise for the destination for the given power-level over the time delta
            double eVal = Math.Exp((0 - deltaTime) / timeCoef);
            // Discrete first-order update. Example: 10 W, resistance 0.5, time constant 10,
            // deltaTime 1, previous 0 gives 5 times 0.095, about 0.48.
            double result = (power * thermalCoef * (1 - eVal)) + (previousTemps[tempIndex] * eVal);

            // The array is updated in place, so the caller must write it back or pass the stored
            // array for the next row to see it.
            previousTemps[tempIndex] = result;

            return result;
        }

        protected override double? DoPathCalculations(TransientTraceType locationType, string traceName,
                                              Interfaces.PowerProfile.IPowerProfileRow row, double deltaTime)
        {
            var timeConstants = TransientCharacterization.GetConstantPath(locationType, TransientConstantsType.TimeConstants, traceName);
            var thermalResistances = TransientCharacterization.GetConstantPath(locationType, TransientConstantsType.ThermalResistances, traceName);

            var temperatureRise = 0.0;

            // Add the change in temperature for each power source
            row.Sources.Apply(source =>
                {
                    //* The Power Profile has the POWER VALUES
                    //* (irrespective of whether the Package has any power or not)
                    System.Nullable<double> val = row.GetSourceValue(source);
                    // A missing power value counts as zero, letting the stages cool toward zero
                    // rise.
                    var power = (val.HasValue ? val.Value : 0);

                    //* Get the "thermalResistance" and "timeConstant" nodes for this particular power source
                    var thermalResistanceNode = GetNode(thermalResistances, source, locationType, TransientConstantsType.ThermalResistances);
                    var timeConstNode = GetNode(timeConstants, source, locationType, TransientConstantsType.TimeConstants);

                    // The fourth argument true is passed to GetValues; the returned array is
                    // written back below.
                    double[] prevTemps = PreviousTemps.GetValues(locationType, traceName, source, true);

                    // A type other than the three handled adds no rise for this source, but its
                    // stored stages are still saved unchanged.
                    if (thermalResistanceNode.Type == NumericalModelType.FirstOrder)
                    {
                        temperatureRise += CalculateNextTempForTrace(deltaTime, prevTemps, 0, power, thermalResistanceNode.CoefA, timeConstNode.CoefA);
                    }
                    else if (thermalResistanceNode.Type == NumericalModelType.ThirdOrder)
                    {
                        var first = CalculateNextTempForTrace(deltaTime, prevTemps, 0, power, thermalResistanceNode.CoefA, timeConstNode.CoefA);
                        var second = CalculateNextTempForTrace(deltaTime, prevTemps, 1, power, thermalResistanceNode.CoefB, timeConstNode.CoefB);
                        // The second-order branch uses three stages, A to C.
                        var third = CalculateNextTempForTrace(deltaTime, prevTemps, 2, power, thermalResistanceNode.CoefC, timeConstNode.CoefC);

                        temperatureRise += first + second + third;
                    }
                    else if (thermalResistanceNode.Type == NumericalModelType.SixthOrder)
                    {
                        //* Calculate the Temperature at the destination for the current power consumption
                        var one = CalculateNextTempForTrace(deltaTime, prevTemps, 0, power, thermalResistanceNode.CoefA, timeConstNode.CoefA);
                        var two = CalculateNextTempForTrace(deltaTime, prevTemps, 1, power, thermalResistanceNode.CoefB, timeConstNode.CoefB);
                        var three = CalculateNextTempForTrace(deltaTime, prevTemps, 2, power, thermalResistanceNode.CoefC, timeConstNode.CoefC);
                        var four = CalculateNextTempForTrace(deltaTime, prevTemps, 3, power, thermalResistanceNode.CoefD, timeConstNode.CoefD);
                        var five = CalculateNextTempForTrace(deltaTime, prevTemps, 4, power, thermalResistanceNode.CoefE, timeConstNode.CoefE);
                        var six = CalculateNextTempForTrace(deltaTime, prevTemps, 5, power, thermalResistanceNode.CoefF, timeConstNode.CoefF);

                        temperatureRise += one + two + three + four + five + six;
                    }

                    // Stores the updated stages so the next row continues from these values.
                    PreviousTemps.SetValues(locationType, traceName, source, prevTemps);
                });

            // Result is absolute: ambient plus the summed stage rises of all sources.
            var steadyStateTemperature = temperatureRise + row.AmbientTemperature;
            return steadyStateTemperature;
        }
    }
}
