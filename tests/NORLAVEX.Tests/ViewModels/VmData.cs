using System.Collections.Generic;
using System.IO;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.TTC.Models.Characterization;
using NORLAVEX.Tests.TTC;

namespace NORLAVEX.Tests.ViewModels
{
    /// <summary>
    /// The TTC test characterization (sources CPU, sensor S1), saved with two use cases: "Idle" at 1 W
    /// and "Work" whose CPU power is the range 0-20 W.
    /// </summary>
    internal static class VmData
    {
        public static ConfigFile Characterization(string dir)
        {
            var characterization = (TransientCharacterization)TtcData.Characterization(dir, new[] { "CPU" });
            characterization.PowerProfileUseCases = new List<PowerProfileUseCase>
            {
                new PowerProfileUseCase { Name = "Idle", UseCaseSources = new List<UseCaseSource> { new UseCaseSource { Name = "CPU", Value = 1 } } },
                new PowerProfileUseCase { Name = "Work", UseCaseSources = new List<UseCaseSource> { new UseCaseSource { Name = "CPU", LowerLimit = 0, UpperLimit = 20 } } },
            };
            var file = new ConfigFile { Location = Path.Combine(dir, "Characterization.xml") };
            characterization.SaveModelInstance(file, false);
            return file;
        }
    }
}
