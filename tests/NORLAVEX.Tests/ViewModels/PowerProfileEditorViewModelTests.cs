/*
 * Builds a definition in the power profile editor view model from an empty saved file and a
 * characterization given an extra options-based use case. The test saves it, checks the file
 * through PowerProfileDefinition.Load, and reopens it in a new view model. The editor must load,
 * get a characterization, then load the definition, and only edits after that count as changes.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Intel.NORLAVEX.TTC.Interfaces.PowerProfile;
using Intel.NORLAVEX.TTC.Models;
using Intel.NORLAVEX.TTC.Models.Characterization;
using Intel.NORLAVEX.TTC.Models.PowerProfile;
using Intel.NORLAVEX.TTC.ViewModels;
using NORLAVEX.Tests.TTC;
using Xunit;

namespace NORLAVEX.Tests.ViewModels
{
    public class PowerProfileEditorViewModelTests
    {
        /// <summary>
        /// Three segments, 10 s of Idle (1 W), 5 s of Work at 7 W and one of Game, whose CPU power
        /// is chosen among options, are added to an empty definition; the saved definition reloads
        /// with them, and an edit of the Game segment of the reopened definition is flagged.
        /// </summary>
        [Fact]
        public void DefinitionEditedSavedAndReopened()
        {
            var dir = TtcData.NewFolder();
            // The characterization adds Game, whose CPU value is chosen between Low at 3 W and
            // High at 9 W.
            var characterization = VmData.Characterization(dir);
            ((TransientCharacterization)characterization.GetCharacterization()).PowerProfileUseCases.Add(new PowerProfileUseCase
            {
                Name = "Game",
                UseCaseSources = new List<UseCaseSource> { new UseCaseSource { Name = "CPU", Options = new List<SourceOption> { new SourceOption { Name = "Low", Value = 3 }, new SourceOption { Name = "High", Value = 9 } } } }
            });
            var path = Path.Combine(dir, "Profile.xml");
            // A definition with no segments, so the editor starts empty.
            new PowerProfileDefinition { PowerProfileSegments = new List<IPowerProfileSegment>() }.Save(path);
            var vm = new PowerProfileEditorViewModel { Filepath = path, ProfileName = "Profile" };
            vm.Load();
            vm.SelectedCharacterization = characterization;
            // Loaded after the characterization is set, so segment use cases can resolve against
            // it.
            vm.LoadDefinition(path);
            Assert.False(vm.HasChanges);

            vm.AddSegmentCommand.Execute(null);
            vm.SelectedSegment.SelectedUseCase = vm.UseCases.Single(x => x.Name == "Idle");
            vm.SelectedSegment.Duration = 10;
            vm.AddSegmentCommand.Execute(null);
            vm.SelectedSegment.SelectedUseCase = vm.UseCases.Single(x => x.Name == "Work");
            vm.SelectedSegment.Duration = 5;
            // Work takes a value chosen within its range.
            vm.SelectedSegment.PowerProfileSources.Single().SelectedValue = 7;
            vm.AddSegmentCommand.Execute(null);
            vm.SelectedSegment.SelectedUseCase = vm.UseCases.Single(x => x.Name == "Game");
            // Added segments mark the editor as changed.
            Assert.True(vm.HasChanges);
            // The asterisk shows unsaved changes.
            Assert.Equal("Profile*", vm.Title);

            vm.SaveCommand.Execute(null);
            Assert.False(vm.HasChanges);

            // Segments are read back by use case name and checked in order.
            var reloaded = PowerProfileDefinition.Load(path, characterization.GetCharacterization());
            Assert.Equal(new[] { "Idle", "Work", "Game" }, reloaded.PowerProfileSegments.Select(x => x.SelectedUseCaseName));
            Assert.Equal(7, reloaded.PowerProfileSegments[1].PowerProfileSources.Single().SelectedValue);

            var reopened = new PowerProfileEditorViewModel { Filepath = path, ProfileName = "Profile" };
            reopened.Load();
            reopened.SelectedCharacterization = characterization;
            reopened.LoadDefinition(path);
            Assert.False(reopened.HasChanges);
            // Segment 2 is the Game segment; changing its duration alone must set HasChanges.
            reopened.Segments[2].Duration = 30;
            Assert.True(reopened.HasChanges);
        }
    }
}
