using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.TTC.Engines;
using Intel.NORLAVEX.TTC.Enums;
using Intel.NORLAVEX.TTC.Interfaces.PowerProfile;
using Intel.NORLAVEX.TTC.Models.PowerEnvelope;
using Intel.NORLAVEX.TTC.Models.PowerProfile;
using Xunit;

namespace NORLAVEX.Tests.TTC
{
    /// <summary>
    /// CPU is swept from 0 to 20 W over a 2 W baseline, with a 35 °C limit on S1. The baseline
    /// holds S1 at 28 °C and a sweep power P lifts it by 1.5 (P - 2)(1 - e^(-t/50)).
    /// </summary>
    public class PowerEnvelopeTests
    {
        private static PowerProfileSegment Segment(double cpu)
        {
            return new PowerProfileSegment
            {
                Duration = 1,
                SelectedUseCaseName = "Custom",
                PowerProfileSources = new List<IPowerProfileSource> { new PowerProfileSource { Name = "CPU", SelectedValue = cpu } }
            };
        }

        private static double TimeToLimit(double power)
        {
            return -TtcData.Tau * Math.Log(1 - 7 / (TtcData.SensorR * (power - 2)));
        }

        [Fact]
        public void V1RunsEachBreachingPowerUntilTheLimitFromTheBaselineSteadyState()
        {
            var dir = TtcData.NewFolder();
            TtcData.Characterization(dir, new[] { "CPU" });
            var calculator = new PowerEnvelopeCalculator
            {
                CharacterizationFile = new ConfigFile { Location = Path.Combine(dir, "Characterization.xml") },
                SweepSource = "CPU", SweepLowerLimit = 0, SweepUpperLimit = 20, SweepStepCount = 10,
                BaselineSegment = Segment(2), WorkloadSegment = Segment(2),
                CalculationEngine = new ThermalResistanceEngineV3(),
                BaseDirectory = Path.Combine(dir, "Envelope")
            };
            calculator.AddThreshold(TransientTraceType.ThermalSensors, "S1 limit", 35, new List<string> { "S1" });
            var done = new ManualResetEventSlim();

            calculator.CalculatePowerEnvelope(() => done.Set());

            Assert.True(done.Wait(TimeSpan.FromMinutes(1)), Convert.ToString(calculator.ServiceException));
            var saved = PowerEnvelopeResults.Load(Path.Combine(dir, "Envelope", "PowerEnvelopeResults.xml"));
            // 6 W is the last step below the limit (6.67 W); 8 W breaches it.
            Assert.Equal(6, saved.MaxSustainablePowerLevel);
            var points = saved.DataSetByName("Time to S1 limit").TraceData;
            Assert.Equal(new[] { 8.0, 10, 12, 14, 16, 18, 20 }, points.Select(p => p.XValue));
            // The run steps one second at a time, so the limit is seen at the next whole second.
            Assert.All(points, p => Assert.Equal(Math.Ceiling(TimeToLimit(p.XValue)), p.YValue));
        }
    }
}
