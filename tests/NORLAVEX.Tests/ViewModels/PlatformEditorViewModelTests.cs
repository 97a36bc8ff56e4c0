using System.IO;
using System.Linq;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.TTC.Enums;
using Intel.NORLAVEX.TTC.Models.Characterization;
using Intel.NORLAVEX.TTC.ViewModels;
using NORLAVEX.Tests.TTC;
using Xunit;

namespace NORLAVEX.Tests.ViewModels
{
    public class PlatformEditorViewModelTests
    {
        /// <summary>
        /// A dependent source weighted on CPU, a group of CPU, a use case and an information element
        /// are added; the saved file reads back with all of them. Reopened, the CPU is renamed: the
        /// group packed for saving keeps it under its new name, and saved and reopened, its constants are
        /// found under that name with their values.
        /// </summary>
        [Fact]
        public void CharacterizationEditedAndSaved()
        {
            var dir = TtcData.NewFolder();
            TtcData.Characterization(dir, new[] { "CPU" });
            var vm = new PlatformEditorViewModel(new ConfigFile { Location = Path.Combine(dir, "Characterization.xml") });
            Assert.False(vm.HasChanges);

            vm.AddSourceCommand.Execute(null);
            vm.SelectedSource.Name = "Memory";
            vm.SelectedSourceType = EditableSourceType.Dependent;
            vm.OnSourceNoLongerThermal();
            var weight = vm.SelectedSourceDependencyList.Cast<ContributingSource>().Single();
            weight.Coef = 0.25;
            vm.AddSourceCommand.Execute(null);
            vm.SelectedSource.Name = "Package";
            vm.SelectedSourceType = EditableSourceType.Group;
            vm.OnSourceNoLongerThermal();
            vm.OnGroupSourceChecked(vm.Sources.Single(x => x.Name == "CPU"));

            vm.AddUseCaseCommand.Execute(null);
            vm.SelectedUseCase.Name = "Browse";
            vm.UseCaseValues.Single().Value = 4;
            vm.AddExtraInfoCommand.Execute(null);
            vm.SelectedExtraInfoElement.ElementName = "Soc Tj Max";
            vm.SelectedExtraInfoElement.ElementValue = "95";
            Assert.True(vm.HasChanges);

            var path = Path.Combine(dir, "Edited.xml");
            vm.SaveCharacterization(path);
            Assert.False(vm.HasChanges);
            Assert.Equal("Edited", vm.EditorTitle);

            var saved = (TransientCharacterization)TransientCharacterization.LoadModelInstance(new ConfigFile { Location = path });
            Assert.Equal(new[] { "CPU" }, saved.ThermalSourceNames);
            var dependent = saved.DependentSources.Single();
            Assert.Equal("Memory", dependent.Name);
            Assert.Equal(0.25, dependent.ContributingSources.Single(x => x.SourceName == "CPU").Coef);
            var useCase = saved.PowerProfileUseCases.Single();
            Assert.Equal("Browse", useCase.Name);
            Assert.Equal(4, useCase.UseCaseSources.Single(x => x.Name == "CPU").Value);
            Assert.Equal("95", saved.GetInformationElements()["Soc Tj Max"]);
            Assert.Equal(new[] { "CPU" }, saved.GroupSources.Single().ThermalSources.Select(x => x.Name));

            var reopened = new PlatformEditorViewModel(new ConfigFile { Location = path });
            reopened.Sources.Single(x => x.Name == "CPU").Name = "SoC";
            reopened.PackCharacterization();
            Assert.Equal(new[] { "SoC" }, reopened.Characterization.GroupSources.Single().ThermalSources.Select(x => x.Name));
            reopened.SaveCharacterization(path);
            var renamed = (TransientCharacterization)TransientCharacterization.LoadModelInstance(new ConfigFile { Location = path });
            Assert.Equal(TtcData.SourceR, renamed.GetConstantPath(TransientTraceType.ThermalSources, TransientConstantsType.ThermalResistances, "SoC").GetNode("SoC")[0]);
            Assert.Equal(TtcData.SensorR, renamed.GetConstantPath(TransientTraceType.ThermalSensors, TransientConstantsType.ThermalResistances, "S1").GetNode("SoC")[0]);
        }

        /// <summary>
        /// Copied use-case values pasted into another platform with the same sources bring the
        /// use cases and their values along.
        /// </summary>
        [Fact]
        public void UseCaseValuesCopiedArePasted()
        {
            var other = TtcData.NewFolder();
            TtcData.Characterization(other, new[] { "CPU" });
            var from = new PlatformEditorViewModel(VmData.Characterization(TtcData.NewFolder()));
            var into = new PlatformEditorViewModel(new ConfigFile { Location = Path.Combine(other, "Characterization.xml") });
            Assert.Empty(into.UseCases);

            into.PasteUseCaseValues(from.CopyUseCaseValues());

            Assert.Equal(new[] { "Idle", "Work" }, into.UseCases.Select(x => x.Name));
            Assert.Equal(1, into.UseCases[0].UseCaseSources.Single().Value);
            var range = into.UseCases[1].UseCaseSources.Single();
            Assert.Equal(new double?[] { 0, 20 }, new[] { range.LowerLimit, range.UpperLimit });

            // Switched to a single value in the editor, a source has no options; a pasted range
            // still takes.
            var text = from.CopyUseCaseValues();
            from.SelectedUseCase = from.UseCases[1];
            from.UseCaseValues.Single().EditMode = PowerProfileSourceEditMode.PresetValue;
            from.PasteUseCaseValues(text);
            Assert.Equal(20, from.UseCases[1].UseCaseSources.Single().UpperLimit);
        }
    }
}
