/*
 * Runs the TTC calculation engines on the characterization, profile and manager that TtcData
 * builds, then checks their results, saving and validation. The theory runs each engine type over
 * a 10 W CPU step. It compares sensor S1 and source CPU with TtcData.Step, using the matching
 * resistance, and then saves and reloads CalculatedResults. The facts check four more things: a
 * NaN series is dropped on copy and on save, terms with a zero time constant add nothing to the
 * inverse step response, and a missing characterization node or an unknown profile source fails
 * with a message that names it.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using Intel.NORLAVEX.TTC.Engines;
using Intel.NORLAVEX.TTC.Enums;
using Intel.NORLAVEX.TTC.Interfaces.Engine;
using Intel.NORLAVEX.TTC.Models.PowerProfile;
using Intel.NORLAVEX.TTC.Models.Results;
using Xunit;

namespace NORLAVEX.Tests.TTC
{
    public class SimulationTests
    {
        /// <summary>
        /// A 10 W step sampled every 2 s: every engine follows the first-order response its
        /// constants give (the Conservation of Energy engine integrates it step by step), the
        /// power traces line up with the times, and the results CSV reads back the same.
        /// </summary>
        [Theory]
        [InlineData(typeof(ThermalResistanceEngine), 1e-9)]
        [InlineData(typeof(ThermalResistanceEngineV2), 1e-9)]
        [InlineData(typeof(ThermalResistanceEngineV3), 1e-9)]
        [InlineData(typeof(ConservationOfEnergyEngine), 0.7)]
        public void EngineFollowsTheStepResponseAndSavesItsResults(Type engineType, double tolerance)
        {
            var dir = TtcData.NewFolder();
            var characterization = TtcData.Characterization(dir, new[] { "CPU" });
            var profile = TtcData.Profile(dir, 2, 200, Tuple.Create("CPU", 10.0));
            // The engine is created by reflection from the theory's type, so every engine runs
            // through the same ICalculationEngine.Calculate call. The looser 0.7 tolerance belongs
            // to the Conservation of Energy engine, which integrates step by step.
            var engine = (ICalculationEngine)Activator.CreateInstance(engineType);

            var results = engine.Calculate(characterization, TtcData.Manager(characterization, profile, null));

            var sensor = results.GetTraceSeries(TransientTraceType.ThermalSensors, "S1");
            var source = results.GetTraceSeries(TransientTraceType.ThermalSources, "CPU");
            // Both the S1 trace and the total-power trace must carry exactly the profile's times,
            // in the same order.
            Assert.Equal(profile.Times, sensor.Select(p => p.XValue));
            Assert.Equal(profile.Times, results.GetTraceSeries(TransientTraceType.Sources, BaseCalculationEngine.TRACE_LABEL_TOTAL_POWER).Select(p => p.XValue));
            // Each point must lie within the tolerance of the first-order value at its own time.
            // The sensor uses SensorR and the source uses SourceR.
            foreach (var point in sensor)
                Assert.InRange(point.YValue, TtcData.Step(10, TtcData.SensorR, point.XValue) - tolerance, TtcData.Step(10, TtcData.SensorR, point.XValue) + tolerance);
            foreach (var point in source)
                Assert.InRange(point.YValue, TtcData.Step(10, TtcData.SourceR, point.XValue) - tolerance, TtcData.Step(10, TtcData.SourceR, point.XValue) + tolerance);

            results.FolderPath = dir;
            results.Save();
            var lines = File.ReadAllLines(Path.Combine(dir, results.FileName));
            // The saved CSV holds one header line plus one line per profile row.
            Assert.Equal(profile.RowsCount + 1, lines.Length);
            var loaded = new CalculatedResults();
            loaded.Load(Path.Combine(dir, results.FileName));
            // Values are compared to within 1e-9, so tiny differences from writing and reading the
            // CSV do not fail the test.
            Assert.Equal(sensor.Select(p => p.YValue), loaded.GetTraceSeries(TransientTraceType.ThermalSensors, "S1").Select(p => p.YValue), new ToleranceComparer(1e-9));
            Assert.Equal(10, loaded.GetTraceSeries(TransientTraceType.Sources, "CPU").Last().YValue);
        }

        /// <summary>
        /// A series holding NaN is dropped with its name: results without a folder still copy,
        /// and once saved the remaining sensor reads back under its own name.
        /// </summary>
        [Fact]
        public void InvalidSeriesIsDroppedFromTheSavedResults()
        {
            var dir = TtcData.NewFolder();
            var results = new CalculatedResults { CompletedAt = new DateTime(2026, 1, 2, 3, 4, 5) };
            results.SetTraceValue(TransientTraceType.Sources, 0, 10, "CPU");
            // S1 gets NaN at time 0, so CheckForInvalidData throws, while the copy and the saved
            // file keep only S2.
            results.SetTraceValue(TransientTraceType.ThermalSensors, 0, double.NaN, "S1");
            results.SetTraceValue(TransientTraceType.ThermalSensors, 0, 30, "S2");

            Assert.Throws<InvalidDataException>(() => results.CheckForInvalidData());
            // Copy is called before FolderPath is set, which shows that copying needs no folder.
            Assert.Equal(new[] { "S2" }, results.Copy().ThermalSensorsNames);

            results.FolderPath = dir;
            results.Save();
            var loaded = new CalculatedResults();
            loaded.Load(Path.Combine(dir, results.FileName));
            Assert.Equal(new[] { "S2" }, loaded.ThermalSensorsNames);
            Assert.Equal(30, loaded.GetTraceSeries(TransientTraceType.ThermalSensors, "S2").Single().YValue);
        }

        /// <summary>
        /// An imported circuit's unused terms have time constant and resistance 0: they add nothing,
        /// so 10 W into 2 K/W with tau 30 s from 25 °C reaches 35 °C at 30 ln 2 s.
        /// </summary>
        [Fact]
        public void StepResponseSkipsTermsWithoutTimeConstant()
        {
            var characterization = TtcData.Characterization(TtcData.NewFolder(), new[] { "CPU" });
            var tau = characterization.GetConstantPath(TransientTraceType.ThermalSources, TransientConstantsType.TimeConstants, "CPU").GetNode("CPU");
            var resistance = characterization.GetConstantPath(TransientTraceType.ThermalSources, TransientConstantsType.ThermalResistances, "CPU").GetNode("CPU");
            // Both nodes switch to ThirdOrder, but only tau[0] is set, so the remaining terms keep
            // a time constant and resistance of 0.
            tau.Type = resistance.Type = NumericalModelType.ThirdOrder;
            tau[0] = 30;
            var row = new PowerProfileRow { AmbientTemperature = TtcData.Ambient };
            row.AddSourceValue("CPU", 10);

            // 35 °C is 10 K above 25 °C, which is half of the final rise of 10 W × 2 K/W = 20 K.
            // So 1 - e^(-t/30) = 0.5, which gives t = 30 ln 2 ≈ 20.79 s, checked to within 0.01.
            Assert.Equal(30 * Math.Log(2), new ThermalResistanceEngineV3().CalculateInvStepResponse(characterization, TransientTraceType.ThermalSources, "CPU", row, 35), 0.01);
        }

        [Fact]
        public void CharacterizationMissingASourceNodeStopsTheRun()
        {
            var dir = TtcData.NewFolder();
            var characterization = TtcData.Characterization(dir, new[] { "CPU", "GPU" }, "GPU");
            var profile = TtcData.Profile(dir, 1, 10, Tuple.Create("CPU", 10.0), Tuple.Create("GPU", 5.0));

            // Assert.Throws matches the exact type, so the engine must throw a plain Exception,
            // and its message must quote the missing source as 'GPU'.
            var error = Assert.Throws<Exception>(() => new ThermalResistanceEngineV3().Calculate(characterization, TtcData.Manager(characterization, profile, null)));
            Assert.Contains("'GPU'", error.Message);
        }

        [Fact]
        public void ProfileNamingAnUnknownSourceFailsValidation()
        {
            var dir = TtcData.NewFolder();
            var characterization = TtcData.Characterization(dir, new[] { "CPU" });
            // Modem is in the profile but not in the characterization, so Validate must report it
            // under Extra Sources in the inner exception.
            var profile = TtcData.Profile(dir, 1, 10, Tuple.Create("CPU", 10.0), Tuple.Create("Modem", 1.0));

            var error = Assert.Throws<ValidationException>(() => profile.Validate(characterization, "Test platform", "Profile"));
            Assert.Contains("Extra Sources: Modem", error.InnerException.Message);
        }

        /// <summary>
        /// Treats doubles within a fixed tolerance as equal for the element-by-element comparison
        /// of saved and reloaded values.
        /// </summary>
        private class ToleranceComparer : System.Collections.Generic.IEqualityComparer<double>
        {
            private readonly double _tolerance;
            public ToleranceComparer(double tolerance) { _tolerance = tolerance; }
            public bool Equals(double x, double y) { return Math.Abs(x - y) <= _tolerance; }
            /// <summary>
            /// A constant hash is the only one consistent with tolerance equality, because two
            /// values that count as equal may still differ.
            /// </summary>
            public int GetHashCode(double obj) { return 0; }
        }
    }
}
