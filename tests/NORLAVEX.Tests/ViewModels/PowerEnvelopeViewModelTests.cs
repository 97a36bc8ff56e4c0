/*
 * Builds a transient characterization with a front skin point that shares the sensor's constants,
 * then drives the power envelope setup view model through use cases, a sweep and two thresholds.
 * After it calculates, the test reloads the saved results, round-trips the saved settings, and
 * feeds the results to the results view model for charting and CSV export. The characterization
 * saved in the temporary folder is the only link between the setup steps and the view model.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Intel.NORLAVEX.TTC.Engines;
using Intel.NORLAVEX.TTC.Models;
using Intel.NORLAVEX.TTC.Models.Characterization;
using Intel.NORLAVEX.TTC.Models.PowerEnvelope;
using Intel.NORLAVEX.TTC.ViewModels.PowerEnvelope;
using NORLAVEX.Tests.TTC;
using Xunit;

namespace NORLAVEX.Tests.ViewModels
{
    public class PowerEnvelopeViewModelTests
    {
        /// <summary>
        /// Idle (1 W) as baseline, Work swept over 0-20 W in 10 steps, S1 limited to 41 °C: the
        /// sensor sustains (41 - 25) / 1.5 W, so the envelope starts at 12 W, where the step
        /// response of the 11 W rise reaches the 14.5 °C left above the baseline at
        /// -50 ln(1 - 14.5 / 16.5) s. A front skin point F1 with S1's constants, limited to
        /// 39.5 °C, is reached sooner, at -50 ln(1 - 13 / 16.5) s for 12 W. The results are saved
        /// in the folder's Results, the settings in Settings.xml, and the results page charts and
        /// exports them, each time in its own column.
        /// </summary>
        [Fact]
        public void EnvelopeIsCalculatedSavedChartedAndExported()
        {
            var dir = TtcData.NewFolder();
            var settingsPath = Path.Combine(dir, "Settings.xml");
            var file = VmData.Characterization(dir);
            var characterization = (TransientCharacterization)file.GetCharacterization();
            characterization.FrontSkinPoints.Add(new TemperaturePoint { Name = "F1", XValue = 0, YValue = 0 });
            // ToList takes a copy first, because adding to TransientConstantList while enumerating
            // a Where over that same list would throw. Each copy keeps the sensor's Type and Nodes
            // but moves the location to F1.
            foreach (var constants in characterization.TransientConstantList.Where(x => x.Name == "ThermalSensors").ToList())
                characterization.TransientConstantList.Add(new TransientConstants { Name = "FrontSkinPoints", Type = constants.Type, Paths = constants.Paths.Select(x => new TransientConstantPath { Location = "F1", Nodes = x.Nodes }).ToList() });
            // Saved again so the view model, which reads the file, sees F1 and its constants.
            characterization.SaveModelInstance(file, false);
            // NoAsyncServiceCalls is set because the asserts right after CalculatePowerEnvelope
            // expect the event and the saved file to exist already.
            var vm = new PowerEnvelopeSetupViewModel(file, new PowerEnvelopeSettings())
            {
                FileName = settingsPath,
                NoAsyncServiceCalls = true,
                SelectedEngine = new ThermalResistanceEngineV2()
            };
            vm.BaselineUseCase = vm.UseCases.First(x => x.Name == "Idle");
            vm.WorkloadUseCase = vm.UseCases.First(x => x.Name == "Work");
            vm.SweepUpperLimit = 20;
            vm.SweepStepCount = 10;
            // S1 can only be offered as a threshold once the sensor list has been refreshed from
            // the chosen engine and characterization.
            vm.UpdateAvailableSensors();
            Assert.Contains("S1", vm.AvailableSensors);
            vm.AddThreshold.Execute("S1");
            // Single holds here because only one threshold has been added so far.
            vm.Thresholds.Single().Threshold = 41;
            vm.AddThreshold.Execute(PowerEnvelopeSetupViewModel.FRONT_SKIN_THRESHOLD);
            vm.Thresholds.Last().Threshold = 39.5;
            var ready = 0;
            // Counts event raises, so the assert after calculating shows the event fired exactly
            // once.
            vm.PowerEnvelopeResultsReady += (s, e) => ready++;

            Assert.Equal("CPU", vm.SweepSource);
            Assert.True(vm.CanCalculatePowerEnvelope() == true);
            vm.CalculatePowerEnvelope();

            Assert.Equal(1, ready);
            var saved = PowerEnvelopeResults.Load(Path.Combine(dir, "Results", "PowerEnvelopeResults.xml"));
            var s1 = saved.DataSetByName("S1").TraceData;
            // Sweep points lie 2 W apart. Steps of 10 W and below never reach 41 °C and are
            // dropped. Rounding absorbs the float error of the step sum.
            Assert.Equal(new[] { 12.0, 14, 16, 18 }, s1.Select(p => Math.Round(p.XValue, 6)));
            // For 12 W: 1 - 14.5 / 16.5 ≈ 0.1212, ln ≈ -2.110, so the time is about 105.5 s.
            Assert.Equal(-50 * Math.Log(1 - 14.5 / 16.5), s1[0].YValue, 3);

            Assert.True(vm.HasChanges);
            vm.SaveCommand.Execute(null);
            Assert.False(vm.HasChanges);
            // Reads the file just written back through the characterization, so the check covers
            // the XML round trip.
            var settings = PowerEnvelopeSettings.FromXml(Intel.NORLAVEX.TTC.Models.ConfigFileExtensions.GetCharacterization(vm.SelectedCharacterization), settingsPath);
            Assert.Equal(new[] { "Idle", "Work" }, new[] { settings.BaselineUseCase.SelectedUseCaseName, settings.WorkloadUseCase.SelectedUseCaseName });
            Assert.Equal(41, settings.Thresholds.Single(x => x.SensorName == "S1").Threshold);

            var results = new PowerEnvelopeResultsViewModel { Results = saved };
            Assert.Equal(s1.Select(p => p.YValue), results.ChartedSeriesCollection.Single(x => x.Name == "S1").DataSeries.Select(p => p.YValue));
            Assert.Empty(results.BelowThreshold);
            var csv = Path.Combine(dir, "envelope.csv");
            results.ExportCSVCommand.Execute(csv);
            // The file must match the model's own CSV text, so the parsing below tests that text.
            Assert.Equal(saved.CreateCsvPowerEnvelopeResults(), File.ReadAllText(csv));
            var lines = File.ReadAllLines(csv).Select(l => l.Split(',').Select(c => c.Trim()).ToList()).ToList();
            // The row is chosen by its first column, the sweep power, rounded as above.
            var row = lines.Skip(1).Single(c => Math.Round(double.Parse(c[0], CultureInfo.InvariantCulture), 6) == 12);
            // Columns are found by header name, not position. F1 leaves 13 °C, so ln(0.2121) ≈
            // -1.551 gives about 77.5 s, sooner than S1.
            Assert.Equal(-50 * Math.Log(1 - 13 / 16.5), double.Parse(row[lines[0].IndexOf("FrontSkinPoints")], CultureInfo.InvariantCulture), 3);
            // S1's 105.5 s time is read under the SoC_Time header.
            Assert.Equal(-50 * Math.Log(1 - 14.5 / 16.5), double.Parse(row[lines[0].IndexOf("SoC_Time")], CultureInfo.InvariantCulture), 3);
        }
    }
}
