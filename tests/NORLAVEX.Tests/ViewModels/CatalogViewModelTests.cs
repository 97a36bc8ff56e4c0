/*
 * Places one power profile file in each of two library folders and checks that a refreshed, sorted
 * catalog lists both, ordered by the number in the name. Each item carries its library name as a
 * comment, and a new item made for a listed file counts as contained.
 */
using System.IO;
using System.Linq;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.Framework.Library;
using Intel.NORLAVEX.TTC.Models.DocumentModel;
using Intel.NORLAVEX.TTC.Models.LibrarySources;
using Intel.NORLAVEX.TTC.ViewModels;
using NORLAVEX.Tests.TTC;
using Xunit;

namespace NORLAVEX.Tests.ViewModels
{
    public class CatalogViewModelTests
    {
        /// <summary>
        /// The power profiles of two libraries are listed together, labelled by library and in
        /// name order (numbers by value); an item made again for a listed file is found in the list.
        /// </summary>
        [Fact]
        public void CatalogListsEveryLibrarysItemsInNameOrder()
        {
            var user = TtcData.NewFolder();
            var application = TtcData.NewFolder();
            // An empty PowerProfileDefinition element is all each file holds.
            foreach (var file in new[] { Path.Combine(user, "Power Profiles", "Game 10.xml"), Path.Combine(application, "Power Profiles", "Game 9.xml") })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, "<PowerProfileDefinition />");
            }
            var libraries = new[]
            {
                new LibraryBase("User", user) { CatalogSources = new[] { new PowerProfiles() } },
                new LibraryBase("Application", application) { CatalogSources = new[] { new PowerProfiles() } },
            };
            // "Power Profiles" matches the subfolder the files were written into.
            var catalog = new CatalogViewModel(PowerProfileItem.ITEM_TYPE.Name, "Power Profiles") { Libraries = libraries };

            catalog.Refresh();
            // "Game 9" must come before "Game 10", which a plain character comparison would
            // reverse because '1' sorts before '9'.
            catalog.Sort();

            Assert.Equal(new[] { "Game 9", "Game 10" }, catalog.Select(x => x.Name));
            Assert.Equal(new[] { "Application", "User" }, catalog.Select(x => x.Comment));
            var again = new CatalogItemViewModel(new FileSource(Path.Combine(user, "Power Profiles", "Game 10.xml")));
            // The new item is a separate instance, so this passes only if items compare equal by
            // the file they stand for.
            Assert.Contains(again, catalog);
        }
    }
}
