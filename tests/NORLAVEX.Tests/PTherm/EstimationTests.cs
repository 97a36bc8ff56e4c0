/*
 * Runs the estimation engine end to end and checks the fitted linear models it reads back. Run
 * starts Engine.RunAsync and waits up to two minutes for the Finished event. It returns the status
 * and Results from that event; a failed run gives false and null. The data-mode test writes three
 * CSV runs whose columns follow exact linear relations, so coefficients can be checked to six
 * decimals. The platform-mode test first has PreSiEngine simulate one use case from a small
 * characterization written to disk, then fits the sensor-to-skin relation in that simulated trace.
 * NewFolder is internal because other test classes take their temporary folders from it too.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.PTherm.Model;
using Intel.NORLAVEX.TTC.Engines;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.TTC.Models;
using Xunit;

namespace NORLAVEX.Tests.PTherm
{
    /// <summary>
    /// Estimations run by Engine through the ptherm_engine program beside the PTherm assembly, read
    /// back by ResultsReader. The Config holds indices into the CSV header as SettingsModel.ToConfig
    /// and PreSiEngine.RunPTherm make them; both need WPF types (StringListToIndexList, MessageBox)
    /// that Mono lacks.
    /// </summary>
    public class EstimationTests
    {
        [Fact]
        public void DataModeEstimationRecoversTheLinearRelations()
        {
            var dir = NewFolder();
            WriteTraces(dir);
            // Column indices come from the header of run0.csv; all three runs share that header.
            var config = DataConfig(dir);

            // Under a comma-decimal culture the results file, written with dots, still reads as is.
            bool ok;
            Results results;
            // Sets the default culture for threads with no culture of their own, including a
            // worker the engine may start. The finally block resets it to null so later tests run
            // under the system default.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
            try
            {
                results = Run(config, out ok);
            }
            finally
            {
                CultureInfo.DefaultThreadCurrentCulture = null;
            }

            Assert.True(ok);
            var skin = results.SkinModel("Skin");
            // With the ambient offset removed, Skin depends on T1 alone, so the single-sensor
            // method keeps T1 and leaves T2 out.
            Assert.Equal(SolutionMethod.SINGLE, skin.SolutionMethod);
            Assert.Equal("T1", skin.Sensors.Single().Name);
            Assert.Equal(0.6, skin.Sensors[0].Coeff, 6);
            // From Skin - dA = 0.6 * (T1 - dA) + 3: the coefficient is 0.6 and the intercept 3.
            Assert.Equal(3.0, skin.Intercept, 6);
            Assert.Equal("Amb", results.AmbModel.Name);
            Assert.Equal(new[] { "T1", "T3" }, results.AmbModel.Sensors.Select(s => s.Name));
            // Since T1 - Amb = 30 * p * rise and T3 - Amb = 20 * p * rise, 3 * T3 - 2 * T1 = Amb
            // exactly, in sensor order T1, T3.
            Assert.Equal(new[] { -2.0, 3.0 }, results.AmbModel.Sensors.Select(s => Math.Round(s.Coeff, 6)));
            // The relations are exact, so the largest total error is zero up to rounding.
            Assert.InRange(results.TotalError("Skin").Max, 0, 1e-6);
            Assert.True(results.SteadyStateError("Amb").IsValid());
            // Training errors are keyed by input file name, one per run.
            Assert.Equal(new[] { "run0.csv", "run1.csv", "run2.csv" }, results.TrainingErrors("Amb").Keys.OrderBy(k => k));
            Assert.Equal(dir, results.InputDir);
        }

        [Fact]
        public void FailedEngineRunFinishesWithoutResults()
        {
            // The folder is empty, so the engine has no data and reports failure through Finished.
            var config = new Config() { InputDir = NewFolder(), TimeColumn = 0, AmbColumn = 1, DoAmbient = true, AmbSensors = { 2 } };

            bool ok;
            var results = Run(config, out ok);

            Assert.False(ok);
            // A failed run passes no Results.
            Assert.Null(results);
        }

        /// <summary>
        /// One use case of a platform whose sensor S1 and skin point H1 share one time constant:
        /// H1 - 25 = (0.75 / 1.5) * (S1 - 25) in the simulated traces.
        /// </summary>
        [Fact]
        public void PlatformModeEstimationFromOneSimulatedUseCase()
        {
            var dir = NewFolder();
            var data = Path.Combine(dir, "SimResults");
            Directory.CreateDirectory(data);
            var config = new PreSiConfig() { Platform = Platform(dir), DataDirectory = data, DoSkin = true, SkinSensorPeriod = 5 };
            config.Hotspots2.Add("H1");
            config.SkinSensors2.Add("S1");

            // The subclass exposes SimulateWorkloads, which writes one CSV per use case into
            // DataDirectory.
            new Simulation() { SimObjectFactory = new ObjectFactory(), SimEngine = new ThermalResistanceEngineV2() }.Simulate(config);

            var file = Directory.GetFiles(data, "*.csv").Single();
            // The file is named by use case index and name.
            Assert.Equal("0 - Busy.csv", Path.GetFileName(file));
            var header = CSVUtils.ReadHeader(file);
            bool ok;
            // Time and ambient are fixed positions 0 and 2 of the simulated header; the hotspot
            // and sensor columns are looked up by name.
            var results = Run(new Config()
            {
                InputDir = data, TimeColumn = 0, AmbColumn = 2, DoSkin = true, SkinSensorPeriod = 5,
                Hotspots = { (uint)header.IndexOf("H1") }, SkinSensors = { (uint)header.IndexOf("S1") }
            }, out ok);

            var model = results.SkinModel("H1");
            Assert.Equal("S1", model.Sensors.Single().Name);
            Assert.Equal(0.5, model.Sensors[0].Coeff, 6);
            // H1 = 25 + 0.5 * (S1 - 25) = 0.5 * S1 + 12.5, so the coefficient is 0.75 / 1.5 = 0.5
            // and the intercept 12.5.
            Assert.Equal(12.5, model.Intercept, 6);
        }

        /// <summary>
        /// Gives the test access to the simulation step alone.
        /// </summary>
        private class Simulation : PreSiEngine
        {
            public void Simulate(PreSiConfig config)
            {
                SimulateWorkloads(config);
            }
        }

        internal static string NewFolder()
        {
            // The "N" format gives 32 hex digits with no dashes.
            var dir = Path.Combine(Path.GetTempPath(), "ptherm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        private static Results Run(Config config, out bool ok)
        {
            var engine = new Engine();
            var done = new ManualResetEvent(false);
            Results results = null;
            bool status = false;
            // The handler may run on another thread; the values it stores are read only after the
            // event is set.
            engine.Finished += (sender, s, r) => { status = s; results = r; done.Set(); };

            // RunAsync returns true when the run has started.
            Assert.True(engine.RunAsync(config));
            // Fails the test after 120000 ms instead of hanging if Finished is never raised.
            Assert.True(done.WaitOne(120000));
            ok = status;
            return results;
        }

        /// <summary>
        /// Three runs at different ambients and powers. T1 and T3 rise with one time constant, T2
        /// with another; Skin - dA = 0.6 * (T1 - dA) + 3 with dA = Amb - 25, and Amb = 3 * T3 - 2 * T1.
        /// </summary>
        private static void WriteTraces(string dir)
        {
            for (int f = 0; f < 3; f++)
            {
                // The runs use ambients 22, 25 and 28, power factors 1, 1.5 and 2, and ambient
                // offsets -3, 0 and 3.
                double amb = 22 + 3 * f, p = 1 + 0.5 * f, dA = amb - 25;
                var csv = new StringBuilder("Time,Amb,T1,T2,T3,Skin\n");
                for (int k = 0; k < 200; k++)
                {
                    // Samples every 5 s, 200 per run (0 to 995 s); T1 and T3 rise with a 100 s
                    // time constant, T2 with 300 s.
                    double t = 5 * k, rise = 1 - Math.Exp(-t / 100);
                    double t1 = amb + 30 * p * rise, t2 = amb + 10 * p * (1 - Math.Exp(-t / 300)), t3 = amb + 20 * p * rise;
                    // The "R" format with the invariant culture writes dots and round-trips each
                    // double exactly. At t = 0 in run0, T1 = 22 and Skin = 0.6 * (22 + 3) + 3 - 3
                    // = 15.
                    csv.AppendLine(string.Join(",", new[] { t, amb, t1, t2, t3, 0.6 * (t1 - dA) + 3 + dA }.Select(v => v.ToString("R", CultureInfo.InvariantCulture))));
                }
                File.WriteAllText(Path.Combine(dir, "run" + f + ".csv"), csv.ToString());
            }
        }

        private static Config DataConfig(string dir)
        {
            var header = CSVUtils.ReadHeader(Path.Combine(dir, "run0.csv"));
            // Maps column names to their header positions as the unsigned indices Config expects.
            Func<string[], List<uint>> columns = names => names.Select(n => (uint)header.IndexOf(n)).ToList();
            return new Config()
            {
                InputDir = dir, TimeColumn = header.IndexOf("Time"), AmbColumn = header.IndexOf("Amb"),
                DoSkin = true, Hotspots = columns(new[] { "Skin" }), SkinSensors = columns(new[] { "T1", "T2" }),
                SkinSolutionMethod = SolutionMethod.SINGLE, SkinFilterType = FilterType.NONE,
                DoAmbient = true, AmbSensors = columns(new[] { "T1", "T3" }),
                AmbSolutionMethod = SolutionMethod.MULTIPLE, AmbFilterType = FilterType.NONE,
                KFoldEvalFull = true
            };
        }

        /// <summary>One source CPU (10 W in the use case "Busy"), sensor S1 and front skin point H1.</summary>
        private static ITransientCharacterization Platform(string dir)
        {
            // Builds one TransientConstants table with a single first-order CPU node; the
            // coefficient is written with the invariant culture.
            Func<string, string, string, double, string> table = (trace, type, location, coef) =>
                "<TransientConstants><Name>" + trace + "</Name><Type>" + type + "</Type><Paths><TransientConstantPath><Location>" + location +
                "</Location><Nodes><TransientConstantNode><Source>CPU</Source><Type>FirstOrder</Type><CoefA>" + coef.ToString(CultureInfo.InvariantCulture) +
                "</CoefA></TransientConstantNode></Nodes></TransientConstantPath></Paths></TransientConstants>";
            // S1 and H1 have resistances 1.5 and 0.75 and every time constant is 50, which gives
            // the 0.5 ratio the platform test expects.
            var xml = "<?xml version=\"1.0\"?><TransientCharacterization>" +
                "<TransientCharacterizationInformation><Name>Test platform</Name></TransientCharacterizationInformation>" +
                "<PowerProfileUseCases><PowerProfileUseCase><Name>Busy</Name><UseCaseSources><UseCaseSource><Name>CPU</Name><Value>10</Value></UseCaseSource></UseCaseSources></PowerProfileUseCase></PowerProfileUseCases>" +
                "<ThermalSources><ThermalSource><Name>CPU</Name><DefaultThermalCapacitance>25</DefaultThermalCapacitance></ThermalSource></ThermalSources>" +
                "<ThermalSensors><string>S1</string></ThermalSensors>" +
                "<FrontSkinPoints><TemperaturePoint><Name>H1</Name></TemperaturePoint></FrontSkinPoints><BackSkinPoints />" +
                "<TransientConstantList>" +
                table("ThermalSensors", "ThermalResistances", "S1", 1.5) + table("ThermalSensors", "TimeConstants", "S1", 50) +
                table("FrontSkinPoints", "ThermalResistances", "H1", 0.75) + table("FrontSkinPoints", "TimeConstants", "H1", 50) +
                table("ThermalSources", "ThermalResistances", "CPU", 2) + table("ThermalSources", "TimeConstants", "CPU", 50) +
                "</TransientConstantList></TransientCharacterization>";
            var path = Path.Combine(dir, "Characterization.xml");
            File.WriteAllText(path, xml);
            // Loads the file just written through ConfigFile, as the simulation needs a parsed
            // characterization.
            return new ConfigFile() { Location = path }.GetCharacterization();
        }
    }
}
