using System.Collections.Generic;
using System.IO;
using System.Linq;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.TTC.Interfaces.PowerProfile;
using Intel.NORLAVEX.TTC.Models;
using Intel.NORLAVEX.TTC.Models.PowerProfile;
using Intel.NORLAVEX.TTC.ViewModels;
using NORLAVEX.Tests.TTC;
using Xunit;

namespace NORLAVEX.Tests.ViewModels
{
    public class PowerProfileEditorViewModelTests
    {
        /// <summary>
        /// Two segments, 10 s of Idle (1 W) and 5 s of Work at 7 W, are added to an empty
        /// definition; the saved definition reloads with them and the exported profile holds
        /// 1 W up to 10 s and 7 W after.
        /// </summary>
        [Fact]
        public void DefinitionEditedSavedAndExported()
        {
            var dir = TtcData.NewFolder();
            var characterization = VmData.Characterization(dir);
            var path = Path.Combine(dir, "Profile.xml");
            new PowerProfileDefinition { PowerProfileSegments = new List<IPowerProfileSegment>() }.Save(path);
            var vm = new PowerProfileEditorViewModel { Filepath = path, ProfileName = "Profile" };
            vm.Load();
            vm.SelectedCharacterization = characterization;
            vm.LoadDefinition(path);
            Assert.False(vm.HasChanges);

            vm.AddSegmentCommand.Execute(null);
            vm.SelectedSegment.SelectedUseCase = vm.UseCases.Single(x => x.Name == "Idle");
            vm.SelectedSegment.Duration = 10;
            vm.AddSegmentCommand.Execute(null);
            vm.SelectedSegment.SelectedUseCase = vm.UseCases.Single(x => x.Name == "Work");
            vm.SelectedSegment.Duration = 5;
            vm.SelectedSegment.PowerProfileSources.Single().SelectedValue = 7;
            Assert.True(vm.HasChanges);
            Assert.Equal("Profile*", vm.Title);

            vm.SaveCommand.Execute(null);
            Assert.False(vm.HasChanges);
            var csv = Path.Combine(dir, "Profile.csv");
            vm.ExportCommand.Execute(csv);

            var reloaded = PowerProfileDefinition.Load(path, characterization.GetCharacterization());
            Assert.Equal(new[] { "Idle", "Work" }, reloaded.PowerProfileSegments.Select(x => x.SelectedUseCaseName));
            var profile = new ConfigFile { Location = csv }.GetPowerProfile();
            Assert.Equal(15, profile.MaxTime);
            Assert.Equal(1, profile.GetRow(10).GetSourceValue("CPU"));
            Assert.Equal(7, profile.GetRow(11).GetSourceValue("CPU"));
        }
    }
}
