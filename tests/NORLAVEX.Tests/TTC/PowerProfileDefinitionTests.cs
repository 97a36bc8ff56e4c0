/*
 * Builds a power profile definition with a 3 s custom segment and a duty-cycle segment, saves it,
 * and reloads it against a two-source characterization. The test then checks the per-second
 * export, a CSV written from the definition, and a save made under a comma-decimal culture. The
 * CSV and the reloaded ambient must match what the definition itself exports.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.TTC.Interfaces.PowerProfile;
using Intel.NORLAVEX.TTC.Models;
using Intel.NORLAVEX.TTC.Models.PowerProfile;
using Xunit;

namespace NORLAVEX.Tests.TTC
{
    /// <summary>
    /// The characterization from TtcData has sources CPU and GPU, but the segments only give CPU
    /// values.
    /// </summary>
    public class PowerProfileDefinitionTests
    {
        [Fact]
        public void SavedDefinitionLoadsAgainstTheCharacterizationAndExportsOneRowPerSecond()
        {
            var dir = TtcData.NewFolder();
            var characterization = TtcData.Characterization(dir, new[] { "CPU", "GPU" });
            var definition = new PowerProfileDefinition { SelectedCharacterizationName = "Characterization" };
            // Holds CPU at 5 W for 3 s at a 30 °C ambient.
            definition.PowerProfileSegments.Add(new PowerProfileSegment
            {
                SelectedUseCaseName = "Custom", Duration = 3, Ambient = 30,
                PowerProfileSources = new List<IPowerProfileSource> { new PowerProfileSource { Name = "CPU", SelectedValue = 5 } }
            });
            // Two cycles of 2 s at 8 W and 1 s at 1 W, so the segment lasts 6 s.
            definition.PowerProfileSegments.Add(new PowerProfileSegment
            {
                SelectedUseCaseName = "Duty Cycle", DutyCycleCount = 2, HighDuration = 2, LowDuration = 1, Ambient = 30,
                PowerProfileSources = new List<IPowerProfileSource> { new PowerProfileSource { Name = "CPU", SelectedHighValue = 8, SelectedLowValue = 1 } }
            });
            var path = Path.Combine(dir, "Profile.xml");
            definition.Save(path);

            // The characterization is passed so that use case names such as "Duty Cycle" resolve
            // to use case objects, as the next assertions read.
            var loaded = PowerProfileDefinition.Load(path, characterization);
            var profile = loaded.Export();

            Assert.Equal("Characterization", loaded.SelectedCharacterizationName);
            Assert.Equal("Duty Cycle", loaded.PowerProfileSegments[1].SelectedUseCase.Name);
            // Source names come from the characterization, not from the segments, so GPU is listed
            // even though no segment names it.
            Assert.Equal(new[] { "CPU", "GPU" }, loaded.SourceNames);
            // 3 s plus 6 s are exported as ten rows, at 0 through 9 s.
            Assert.Equal(Enumerable.Range(0, 10).Select(t => (double)t), profile.Times);
            // The first four rows carry 5 W, then the duty cycle gives high, high, low twice.
            Assert.Equal(new double[] { 5, 5, 5, 5, 8, 8, 1, 8, 8, 1 }, profile.Times.Select((t, i) => profile.GetRow(i).GetSourceValue("CPU").Value));
            // GPU has no value in any segment and reads as 0.
            Assert.Equal(0, profile.GetRow(9).GetSourceValue("GPU"));

            loaded.ExportToCsv(Path.Combine(dir, "Profile.csv"), characterization);
            var csv = new ConfigFile { Location = Path.Combine(dir, "Profile.csv") }.GetPowerProfile();
            csv.Validate(characterization, "Characterization", "Profile");
            Assert.Equal(profile.Times, csv.Times);
            // Row 4 is the first duty-cycle row, at 8 W and the segment's 30 °C ambient.
            Assert.Equal(30, csv.GetRow(4).AmbientTemperature);
            Assert.Equal(8, csv.GetRow(4).GetSourceValue("CPU"));

            // Saved under a comma-decimal culture, the ambient loads the same under another.
            var culture = Thread.CurrentThread.CurrentCulture;
            // de-DE writes 30.5 as "30,5", so the save is the step this culture change tests.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            loaded.PowerProfileSegments[0].Ambient = 30.5;
            try
            {
                loaded.Save(path);
            }
            finally
            {
                // Restored in finally so a failing save does not leave the thread in de-DE for
                // other tests.
                Thread.CurrentThread.CurrentCulture = culture;
            }
            Assert.Equal(30.5, PowerProfileDefinition.Load(path, characterization).PowerProfileSegments[0].Ambient);
        }
    }
}
