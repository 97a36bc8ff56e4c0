/*
 * Checks that ConfigFile.GetApplicationConfigFiles, given a folder name and an extension, returns
 * only the files with that extension in that user folder, named without the extension and sorted
 * by name.
 */
using System;
using System.IO;
using System.Linq;
using Intel.NORLAVEX.Common.Models;
using Xunit;

namespace NORLAVEX.Tests.Common
{
    public class ConfigFileTests
    {
        [Fact]
        public void ApplicationConfigFilesAreTheFilesWithTheExtensionInTheUserFolder()
        {
            // A GUID in the folder name keeps this run from seeing files left by other runs or
            // tests.
            var folderName = "NORLAVEX.Tests." + Guid.NewGuid();
            var folder = Intel.NORLAVEX.Common.Utilities.FileUtilities.GetUserFolder(folderName);
            try
            {
                // b.xml is written before a.xml, so the expected a, b order cannot come from
                // creation order alone.
                File.WriteAllText(Path.Combine(folder, "b.xml"), "");
                File.WriteAllText(Path.Combine(folder, "a.xml"), "");
                File.WriteAllText(Path.Combine(folder, "notes.txt"), "");

                var files = ConfigFile.GetApplicationConfigFiles(folderName, "xml").ToList();

                Assert.Equal(new[] { "a", "b" }, files.Select(file => file.Name));
                Assert.Equal(Path.Combine(folder, "a.xml"), files[0].Source.FullPath);
            }
            finally
            {
                // The recursive delete removes the three files along with the folder, and the
                // finally block runs it even when an assertion fails.
                Directory.Delete(folder, true);
            }
        }
    }
}
