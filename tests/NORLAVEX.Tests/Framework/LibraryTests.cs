/*
 * Checks that a library built over a temporary folder lists only the files matching each catalog
 * source's pattern and lists new files after Refresh. It also checks that LibraryPathResolver
 * finds libraries exported into a MEF container through the service locator, including libraries
 * composed after a first lookup. The constructor creates a Lib/Characterizations folder holding
 * one .xml and one .txt file, and Dispose deletes the folder. xUnit builds a new instance for each
 * test, so each test works in its own tree.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using CommonServiceLocator;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.Framework.Library;
using Microsoft.Practices.Prism.MefExtensions;
using Xunit;

namespace NORLAVEX.Tests.Framework
{
    public class LibraryTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID per instance keeps the two tests from seeing each other's files.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public LibraryTests()
        {
            Directory.CreateDirectory(Path.Combine(_dir, "Lib", "Characterizations"));
            File.WriteAllText(Path.Combine(_dir, "Lib", "Characterizations", "a.xml"), "<a/>");
            // The text file must be skipped by the "*.xml" pattern, or the Single() call on the
            // catalog below throws.
            File.WriteAllText(Path.Combine(_dir, "Lib", "Characterizations", "notes.txt"), "");
        }

        public void Dispose()
        {
            // Recursive, because the folder still holds files, including the b.xml the first test
            // adds.
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void CatalogsListTheMatchingFilesOfEachSourceFolder()
        {
            // The library root is Lib, so entries are relative to it, e.g.
            // Characterizations\a.xml.
            var library = new LibraryBase("User", Path.Combine(_dir, "Lib"))
            {
                CatalogSources = new[]
                {
                    new LibraryCatalogSource("Characterizations", "*.xml"),
                    new LibraryCatalogSource("PowerProfiles", "*.csv"),
                }
            };

            var entry = library.GetCatalog("Characterizations").Single();
            Assert.Equal("User", entry.Library);
            Assert.Equal(Path.Combine("Characterizations", "a.xml"), entry.RelativePath);
            Assert.Equal(Path.Combine(_dir, "Lib", "Characterizations", "a.xml"), entry.FullPath);
            // A source whose folder is missing gives no catalog.
            Assert.Null(library.GetCatalog("PowerProfiles"));

            File.WriteAllText(Path.Combine(_dir, "Lib", "Characterizations", "b.xml"), "<b/>");
            // Rebuilds the catalog of that one source so the newly written b.xml is listed with
            // a.xml.
            library.Refresh("Characterizations");

            // Names are file names without extension; they are sorted so the listing order is not
            // part of the check.
            Assert.Equal(new[] { "a", "b" }, library.GetCatalog("Characterizations").Select(x => x.Name).OrderBy(x => x));
        }

        [Fact]
        public void LibraryPathsResolveThroughLibrariesAddedAfterFirstUse()
        {
            var container = new CompositionContainer();
            // The provider is process-wide, so every later ServiceLocator lookup in the process
            // goes to this container.
            ServiceLocator.SetLocatorProvider(() => new MefServiceLocatorAdapter(container));
            var file = Path.Combine(_dir, "Lib", "Characterizations", "a.xml");
            var project = Path.Combine(_dir, "Project");

            // No library is exported yet, so the file resolves to an item with no library name.
            Assert.True(string.IsNullOrEmpty(LibraryPathResolver.GetLibraryItem(file).Library));

            // Libraries restored or added later are exported into the container the same way.
            var batch = new CompositionBatch();
            batch.AddExportedValue<ILibrary>(new LibraryBase("Application", _dir));
            // Both libraries contain the file: from _dir it is Lib\Characterizations\a.xml, from
            // Lib only Characterizations\a.xml, so User gives the shorter path.
            batch.AddExportedValue<ILibrary>(new LibraryBase("User", Path.Combine(_dir, "Lib")));
            container.Compose(batch);

            // The library giving the shortest relative path is chosen.
            var item = LibraryPathResolver.GetLibraryItem(file);
            Assert.Equal("User", item.Library);
            var text = LibraryPathResolver.Format(item, project);
            // Format followed by Parse against the same base directory gives back the original
            // absolute path.
            Assert.Equal(file, LibraryPathResolver.Parse(text, project).FullPath);

            // A plain path is written relative to the base directory and read back absolute.
            var local = Path.Combine(project, "Policies", "p.xml");
            var localText = LibraryPathResolver.Format(new FileSource(local), project);
            // A file inside no library is stored relative to the project folder and resolved
            // against it again on Parse.
            Assert.Equal(Path.Combine("Policies", "p.xml"), localText);
            Assert.Equal(local, LibraryPathResolver.Parse(localText, project).FullPath);
        }
    }
}
