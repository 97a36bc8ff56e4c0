using System.IO;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.PTherm.Model;
using Xunit;

namespace NORLAVEX.Tests.PTherm
{
    public class EvaluateTests
    {
        /// <summary>
        /// The plot's estimate of two models read from a results file: a single-sensor model with
        /// an exponential filter relative to the ambient, and a multi-sensor one with moving
        /// averages. T1 is sampled at 0, 2 and 3 s and resampled to 1 s: 45, 47, 49, 51.
        /// </summary>
        [Fact]
        public void EvaluateGivesTheEstimateOfAResultsModel()
        {
            var path = Path.Combine(EstimationTests.NewFolder(), "results.xml");
            File.WriteAllText(path,
                "<ptherm_model><general><time_column value='Time'/><ambient_column value='Amb'/></general>" +
                "<skin name='Skin' type='single_sensor'><ambient_ref value='25'/><linear><coeff name='T1' value='0.5'/><intercept value='2'/></linear>" +
                "<filter type='rc'><sampling_time value='1'/><coeff name='T1' value='0.5'/></filter></skin>" +
                "<skin name='Lid' type='multi_sensor'><linear><coeff name='T1' value='0.5'/><coeff name='T2' value='0.25'/></linear>" +
                "<filter type='ma'><sampling_time value='1'/><sma name='T1' value='2'/><sma name='T2' value='1'/></filter></skin></ptherm_model>");
            var results = ResultsReader.Read(path);
            var data = new CSVFileData() { Header = new[] { "Time", "Amb", "T1", "T2" } };
            data.AddRow(new[] { 0.0, 30, 45, 40 });
            data.AddRow(new[] { 2.0, 30, 49, 44 });
            data.AddRow(new[] { 3.0, 30, 51, 48 });

            var skin = DataUtils.Evaluate(data, results.TimeColumn, results.AmbColumn, results.SkinModel("Skin"));
            var lid = DataUtils.Evaluate(data, results.TimeColumn, results.AmbColumn, results.SkinModel("Lid"));

            // EMA of T1: 45, 46, 47.5, 49.25; estimate 0.5 * (x - 5) + 2 + 5.
            Assert.Equal(new[] { 0.0, 1, 2, 3 }, skin.X);
            Assert.Equal(new[] { 27, 27.5, 28.25, 29.125 }, skin.Y);
            // Two-sample average of T1: 45, 46, 48, 50; T2 resampled: 40, 42, 44, 48.
            Assert.Equal(new[] { 32.5, 33.5, 35, 37 }, lid.Y);
        }
    }
}
