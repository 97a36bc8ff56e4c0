using System;
using System.IO;
using System.Linq;
using Intel.NORLAVEX.Common.Models;
using Xunit;

namespace NORLAVEX.Tests.Common
{
    public class FileSourceTests
    {
        [Fact]
        public void LibraryItemTextRoundTripsToLibraryAndRelativePath()
        {
            var relative = Path.Combine("Characterizations", "phone.xml");
            var source = new FileSource("User Library", relative, Path.Combine(Path.GetTempPath(), relative));

            var parsed = FileSource.Parse(source.ToString());

            Assert.Equal("User Library", parsed.Library);
            Assert.Equal(relative, parsed.RelativePath);
            Assert.Equal(source.ToString(), parsed.ToString());
        }

        [Fact]
        public void PlainPathTextRoundTripsWithoutLibrary()
        {
            var path = Path.Combine(Path.GetTempPath(), "policies", "policy.xml");

            var parsed = FileSource.Parse(new FileSource(path).ToString());

            Assert.True(string.IsNullOrEmpty(parsed.Library));
            Assert.Equal(path, parsed.FullPath);
            Assert.Equal("policy", parsed.Name);
        }

        [Fact]
        public void SourcesOfTheSameFileAreEqual()
        {
            var path = Path.Combine(Path.GetTempPath(), "Platform.xml");
            var fromLibrary = new FileSource("Lib", "Platform.xml", path);

            Assert.True(fromLibrary == new FileSource(path.ToUpperInvariant()));
            Assert.True(fromLibrary.Equals(new FileSource(path)));
            Assert.False(fromLibrary == new FileSource(path + ".bak"));
            Assert.False(fromLibrary == null);
        }

        [Fact]
        public void ConfigFileIsNamedAfterItsFileAndLoadsWhatWasSaved()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var config = new ConfigFile(new FileSource(Path.Combine(dir, "My Platform.xml")));
            try
            {
                config.SaveContents("<Characterization />");

                Assert.Equal("My Platform", config.Name);
                Assert.Equal("<Characterization />", new ConfigFile { Location = config.Location }.LoadContents());
                Assert.Equal("None", new ConfigFile(new FileSource("None")).Name);
                Assert.Null(new ConfigFile { Location = "None" }.Source);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ApplicationConfigFilesAreTheFilesWithTheExtensionInTheUserFolder()
        {
            var folderName = "NORLAVEX.Tests." + Guid.NewGuid();
            var folder = Intel.NORLAVEX.Common.Utilities.FileUtilities.GetUserFolder(folderName);
            try
            {
                File.WriteAllText(Path.Combine(folder, "b.xml"), "");
                File.WriteAllText(Path.Combine(folder, "a.xml"), "");
                File.WriteAllText(Path.Combine(folder, "notes.txt"), "");

                var files = ConfigFile.GetApplicationConfigFiles(folderName, "xml").ToList();

                Assert.Equal(new[] { "a", "b" }, files.Select(file => file.Name));
                Assert.Equal(Path.Combine(folder, "a.xml"), files[0].Source.FullPath);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
