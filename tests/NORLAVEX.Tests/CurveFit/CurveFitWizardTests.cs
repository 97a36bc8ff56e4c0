/*
 * Runs the curve-fit wizard end to end on synthetic data. For each heat source, it writes a CSV of
 * heating curves built from known three-term exponential responses. It then goes through the
 * files, sensor and curve-fit steps and calls the fitting driver on the written files. The
 * completed step must store resistances and time constants close to the known ones, and the step
 * response computed from them must match the curves. Before the good run, a knob change to 2 terms
 * must be refused. The second test checks the wizard's Next and Finish commands against the roles
 * chosen in the sensor step.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Intel.NORLAVEX.TTC.CurveFitWizard.CurveFitModel;
using Intel.NORLAVEX.TTC.CurveFitWizard.WizardControl.Models;
using Intel.NORLAVEX.TTC.Engines;
using Intel.NORLAVEX.TTC.Enums;
using Intel.NORLAVEX.TTC.Matlab;
using Intel.NORLAVEX.TTC.Models.Characterization;
using Intel.NORLAVEX.TTC.Models.PowerProfile;
using MathWorks.MATLAB.NET.Arrays;
using Xunit;

namespace NORLAVEX.Tests.CurveFit
{
    public class CurveFitWizardTests
    {
        /// <summary>
        /// Every curve starts at this temperature at t = 0, and the step-response check below uses
        /// it as the profile's ambient.
        /// </summary>
        private const double Ambient = 25;
        /// <summary>
        /// These time constants are in the units of the Time column and shared by every trace and
        /// source; the i-th resistance of a trace goes with the i-th entry here.
        /// </summary>
        private static readonly double[] Taus = { 8, 90, 700 };

        /// <summary>The resistances of each trace's three terms, per source.</summary>
        private static readonly Dictionary<string, Dictionary<string, double[]>> Truth = new Dictionary<string, Dictionary<string, double[]>>
        {
            { "CPU", new Dictionary<string, double[]> { { "TS1", new[] { 2.0, 5.0, 4.0 } }, { "F.1.2", new[] { 0.5, 1.5, 3.0 } }, { "B.3.4", new[] { 0.2, 1.0, 2.5 } } } },
            { "GPU", new Dictionary<string, double[]> { { "TS1", new[] { 0.8, 2.0, 3.0 } }, { "F.1.2", new[] { 1.2, 0.7, 2.0 } }, { "B.3.4", new[] { 0.3, 0.6, 1.8 } } } },
        };

        /// <summary>
        /// This scales the synthetic rise and becomes each source's ScaleCoefficient. The
        /// assertions compare the fitted resistances with Truth itself, not with Truth times this
        /// power.
        /// </summary>
        private static readonly Dictionary<string, double> Power = new Dictionary<string, double> { { "CPU", 2.0 }, { "GPU", 3.0 } };

        /// <summary>
        /// The rise is power times the sum of r[i]*(1 - exp(-t/Taus[i])). For CPU at TS1 and t = 8,
        /// that is 2*(2*0.632 + 5*0.085 + 4*0.011), about 3.47 K. It tends to 2*(2+5+4) = 22 K as t
        /// grows.
        /// </summary>
        private static double Rise(double[] r, double power, double t)
        {
            return power * r.Select((ri, i) => ri * (1 - Math.Exp(-t / Taus[i]))).Sum();
        }

        /// <summary>
        /// One measurement file per source: the heating curves of every trace while only that
        /// source is on, plus a trace the user leaves out, written to 0.001 K as a logger would.
        /// </summary>
        private static string WriteMeasurement(string dir, string source)
        {
            // The Spare column carries a unit suffix in its header, yet the sensor step is later
            // searched for the plain name Spare.
            var csv = new StringBuilder("Time,TS1,F.1.2,B.3.4,Spare (degC)\r\n");
            // There are 601 rows, one every 5 s up to 3000 s, which is more than four times the
            // longest time constant.
            for (int t = 0; t <= 3000; t += 5)
            {
                // Spare stays at 30 throughout and has no heating response.
                var values = new[] { t, Ambient + Rise(Truth[source]["TS1"], Power[source], t), Ambient + Rise(Truth[source]["F.1.2"], Power[source], t),
                    Ambient + Rise(Truth[source]["B.3.4"], Power[source], t), 30.0 };
                // F3 with the invariant culture rounds to 0.001 and writes a dot decimal point,
                // whatever the current culture is.
                csv.Append(string.Join(",", values.Select(v => v.ToString("F3", CultureInfo.InvariantCulture)))).Append("\r\n");
            }
            string path = Path.Combine(dir, source + ".csv");
            File.WriteAllText(path, csv.ToString());
            return path;
        }

        [Fact]
        public void CurveFitOfMeasuredHeatingCurvesGivesTheirConstantsToThePlatform()
        {
            // A unique temporary folder holds both measurement files, plus the run subfolder where
            // the curve-fit step writes.
            string dir = Path.Combine(Path.GetTempPath(), "curvefit-" + Guid.NewGuid().ToString("N"));
            string runDir = Path.Combine(dir, "run");
            Directory.CreateDirectory(runDir);
            var config = new CurveFitConfiguration { Platform = new TransientCharacterization() };

            var files = new FilesStepViewModel(config);
            foreach (string source in Power.Keys)
                files.AddSourceFile(WriteMeasurement(dir, source));
            // Looking up Power by s.Name relies on each source being named after its file, CPU or
            // GPU.
            config.Sources.ForEach(s => s.ScaleCoefficient = Power[s.Name]);
            Assert.True(files.IsValid());

            // What reconciliation keeps when every file holds the same traces.
            config.TraceNames.AddRange(config.Sources[0].ColumnNames);
            var sensors = new SensorStepViewModel(config);
            sensors.GenerateSelectableTraceList();
            // Only Spare is given a role here. The platform assertions below expect TS1, F.1.2 and
            // B.3.4 to end up as sensor, front skin point and back skin point without being set.
            sensors.TraceSelectionList.Single(ts => ts.Name == "Spare").IsNoneSkinPoint = true;
            Assert.True(sensors.IsValid());

            // BeginCurveFit's file writing, then the fit the engine runs on those files.
            var curveFit = new CurveFitStepViewModel(config);
            // The folder the step's own working directory names is removed and replaced by runDir,
            // so all output stays under dir.
            Directory.Delete(curveFit.WorkingDirectory.DirectoryName);
            curveFit.WorkingDirectory = new CurveFitResultsDirectory(runDir);
            config.ResultsDirectory = curveFit.WorkingDirectory;
            curveFit.WriteKnobsToWorkingDirectory();
            curveFit.FilterInputDataSets();

            // A term count the characterization cannot hold is refused when the results are read.
            config.Settings = config.Settings.Replace("num_exp_terms = 3", "num_exp_terms = 2");
            // The knobs are written again so the changed Settings reach the driver.
            curveFit.WriteKnobsToWorkingDirectory();
            // MWCharArray and MWObjectArray wrap the run folder path and the engine object as
            // MATLAB arrays for the driver.
            new CurveFitterDriver.CurveFitterDriver().DotNetDriver(new MWCharArray(runDir), new MWObjectArray(new CurveFitEngine()));
            var refused = new CompletedStepViewModel(config);
            refused.LoadResults();
            Assert.False(refused.IsValid());
            Assert.Contains("2 terms", refused.Diagnostics);
            // This relies on a null Settings giving the default knobs again, which hold
            // num_exp_terms = 3 as the Replace above shows.
            config.Settings = null;
            curveFit.WriteKnobsToWorkingDirectory();

            var engine = new CurveFitEngine();
            new CurveFitterDriver.CurveFitterDriver().DotNetDriver(new MWCharArray(runDir), new MWObjectArray(engine));
            // A fresh engine is used for this run, and its Progress must have reached 1.0 when the
            // driver returns.
            Assert.Equal(1.0, engine.Progress);

            var completed = new CompletedStepViewModel(config);
            completed.LoadResults();
            Assert.True(completed.IsValid());
            // The assertions below read what the completed step left in config.Platform after
            // OnFinish.
            Assert.True(completed.OnFinish());

            TransientCharacterization platform = config.Platform;
            Assert.Equal(new[] { "CPU", "GPU" }, platform.ThermalSourceNames);
            Assert.Equal(new[] { "TS1" }, platform.ThermalSensors);
            TemperaturePoint front = Assert.Single(platform.FrontSkinPoints);
            // The front skin point F.1.2 is expected at X 1 and Y 2.
            Assert.Equal(new double?[] { 1, 2 }, new[] { front.XValue, front.YValue });
            Assert.Equal("B.3.4", Assert.Single(platform.BackSkinPoints).Name);

            var types = new Dictionary<string, TransientTraceType>
            {
                { "TS1", TransientTraceType.ThermalSensors }, { "F.1.2", TransientTraceType.FrontSkinPoints }, { "B.3.4", TransientTraceType.BackSkinPoints }
            };
            var stepEngine = new ThermalResistanceEngineV3();
            foreach (string source in Power.Keys)
                foreach (var trace in types)
                {
                    // GetNode(source) gives that source's three values. The loop expects them in
                    // the order of Taus, fastest term first.
                    var r = platform.GetConstantPath(trace.Value, TransientConstantsType.ThermalResistances, trace.Key).GetNode(source);
                    var tau = platform.GetConstantPath(trace.Value, TransientConstantsType.TimeConstants, trace.Key).GetNode(source);
                    for (int i = 0; i < 3; i++)
                    {
                        Assert.Equal(Truth[source][trace.Key][i], r[i], 0.001);
                        // Time constants are checked to 0.1 and resistances to 0.001.
                        Assert.Equal(Taus[i], tau[i], 0.1);
                    }
                    // A profile row with only this source on, at its power and at the
                    // measurements' ambient, should reproduce the synthetic curve at an early, a
                    // middle and a late time.
                    var row = new PowerProfileRow { AmbientTemperature = Ambient };
                    row.AddSourceValue(source, Power[source]);
                    foreach (double t in new[] { 10.0, 200, 1500 })
                        Assert.Equal(Ambient + Rise(Truth[source][trace.Key], Power[source], t), stepEngine.CalculateStepResponse(platform, trace.Value, trace.Key, row, t), 0.001);
                }
            Directory.Delete(dir, true);
        }

        [Fact]
        public void WizardGoesPastTheSensorStepOnlyWithASensorAndFrontAndBackSkinPoints()
        {
            var wizard = new WizardViewModel<CurveFitConfiguration>();
            CurveFitConfiguration config = wizard.BusinessObject;
            config.TraceNames.AddRange(new[] { "B.1.1", "F.1.1", "TS1" });
            var sensors = new SensorStepViewModel(config);
            // The sensor step comes first, so whether Next is allowed depends on that step being
            // valid.
            wizard.ProvideSteps(new List<CompleteStep<CurveFitConfiguration>>
            {
                new CompleteStep<CurveFitConfiguration> { ViewModel = sensors },
                new CompleteStep<CurveFitConfiguration> { ViewModel = new IntroStepViewModel(config) },
            });

            sensors.GenerateSelectableTraceList();
            // With the roles generated from the names B.1.1, F.1.1 and TS1, Next is allowed.
            Assert.True(wizard.MoveNextCommand.CanExecute(null));

            // Taking B.1.1 out leaves no back skin point, so Next is refused.
            sensors.TraceSelectionList.Single(ts => ts.Name == "B.1.1").IsNoneSkinPoint = true;
            Assert.False(wizard.MoveNextCommand.CanExecute(null));
            // B.1.1 is a back skin point again, but TS1 becoming a front skin point leaves no
            // sensor, so Next stays refused and Finish is refused too.
            sensors.TraceSelectionList.Single(ts => ts.Name == "B.1.1").IsBackSkinPoint = true;
            sensors.TraceSelectionList.Single(ts => ts.Name == "TS1").IsFrontSkinPoint = true;
            Assert.False(wizard.MoveNextCommand.CanExecute(null));
            Assert.False(wizard.FinishCommand.CanExecute(null));
        }
    }
}
