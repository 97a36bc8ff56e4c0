using System;
using System.Linq;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Intel.NORLAVEX.Common.Extensions;
using Intel.NORLAVEX.Common.Interfaces;
using Intel.NORLAVEX.TTC.Enums;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.TTC.Interfaces.Engine;

namespace Intel.NORLAVEX.TTC.Engines
{
    /// <summary>
    /// Single-pole engine: each powered source pulls the last temperature toward one shared steady
    /// state, and the pulls are averaged. It carries no Export attribute here, unlike V2.
    /// </summary>
    public class ThermalResistanceEngine : BaseCalculationEngine
    {
        protected override string GetDisplayName()
        {
            return "(Beta) Thermal Resistance";
        }

        protected override double? DoPathCalculations(TransientTraceType locationType, string traceName,
                                                      Interfaces.PowerProfile.IPowerProfileRow row, double deltaTime)
        {
            // Last() throws on an empty series, so the series must already hold at least one point
            // before the first row is calculated.
            var temperatureLast = CalculatedResults.GetTraceSeries(locationType, traceName).Last().YValue;
            var timeConstants = TransientCharacterization.GetConstantPath(locationType, TransientConstantsType.TimeConstants, traceName);
            var thermalResistances = TransientCharacterization.GetConstantPath(locationType, TransientConstantsType.ThermalResistances, traceName);

            var temperatureRise = 0.0;

            // Add the change in temperature for each power source
            row.Sources.Apply(source =>
                {
                    //* The Power Profile has the POWER VALUES
                    //* (irrespective of whether the Package has any power or not)

                    //* Get the "thermalResistance" node for this particular power source
                    var thermalResistanceNode = GetNode(thermalResistances, source, locationType, TransientConstantsType.ThermalResistances);

                    //* Calculate the Temperature at the destination for the current power consumption
                    var coef = GetCoef(thermalResistanceNode, row.Time);

                    // Rise for this source is power times its resistance coefficient, e.g. 10 W at
                    // 0.5 gives 5 degrees over ambient.
                    var level = GetSourceValue(row, source) * coef;
                    temperatureRise += level;
                });

            // Every source contributes to this steady state, including ones the loop below skips
            // as unpowered.
            var steadyStateTemperature = temperatureRise + row.AmbientTemperature;
            var deltaTemperature = 0.0;
            int poweredSourceCount = 0;
            // With nothing powered every path pulls the temperature toward the steady state, which
            // is then ambient, so it cools.
            bool anyPowered = timeConstants.GetNodes().Any(node => GetSourceValue(row, node.Source, locationType, TransientConstantsType.TimeConstants) > 0);

            timeConstants.GetNodes().Apply(node =>
                {
                    //* GetSourceValue returns only the OBSERVED instantaneous power consumption from the PowerProfile
                    var sourceValue = GetSourceValue(row, node.Source, locationType, TransientConstantsType.TimeConstants);

                    //* Determine whether the power source is consuming power currently...
                    if (sourceValue > 0 || !anyPowered)
                    {
                        // Only powered sources count toward the divisor, so an idle source neither
                        // pulls the temperature nor dilutes the average.
                        ++poweredSourceCount;

                        //* deltaTime = Sampling Interval of the Temperature Response (like 1.00 sec or 2.00 sec, etc.)

                        //* SO, Exponential Temperature Change =
                        //*     Exp( -deltaTime / DevicePath.TimeConstant)
                        double eVal = (0 - deltaTime) / GetCoef(node, row.Time);

                        //* New Temperature =
                        //*     [Old Device Temperature - Steady State Temperature] decayed, plus the Steady State Temperature

                        double newTemp = ((temperatureLast - steadyStateTemperature) * Math.Exp(eVal)) + steadyStateTemperature;
                        // Each powered source gives the full step toward the same steady state,
                        // using its own time constant; steps are summed here and averaged below.
                        deltaTemperature += (newTemp - temperatureLast);
                    }
                });

            if (poweredSourceCount != 0)
            {
                // Averaging keeps the result between the last temperature and the steady state.
                // Example: steps of 2 and 4 with two sources give last + 3.
                return temperatureLast + (deltaTemperature / poweredSourceCount);
            }
            return temperatureLast;
        }
    }
}
