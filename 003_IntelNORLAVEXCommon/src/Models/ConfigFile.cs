using System.Collections.Generic;
using System.IO;
using System.Linq;
using Intel.NORLAVEX.Common.Utilities;

namespace Intel.NORLAVEX.Common.Models
{
    /// <summary>
    /// A handle on a user data file (characterization, policy, power profile, ...) together with
    /// the model loaded from it, which the loaders cache in ModelInstance.
    /// </summary>
    public class ConfigFile
    {
        public ConfigFile()
        {
        }

        public ConfigFile(FileSource source)
        {
            Source = source;
            Location = source != null ? source.FullPath : null;
        }

        /// <summary>
        /// Null when the file was given only by its Location.
        /// </summary>
        public FileSource Source { get; private set; }

        public string Location { get; set; }

        /// <summary>
        /// The file name without extension; the placeholder location "None" is named "None".
        /// </summary>
        public string Name
        {
            get { return Path.GetFileNameWithoutExtension(Location ?? string.Empty); }
        }

        public object ModelInstance { get; set; }

        public string LoadContents()
        {
            return FileUtilities.GetTextFile(Location);
        }

        public void SaveContents(string contents)
        {
            FileUtilities.WriteTextFile(Location, contents);
        }

        /// <summary>
        /// The files with the given extension (without dot) in the user folder of that name.
        /// </summary>
        public static IEnumerable<ConfigFile> GetApplicationConfigFiles(string folderName, string extension)
        {
            var folder = FileUtilities.GetUserFolder(folderName);
            return Directory.GetFiles(folder, "*." + extension.TrimStart('.'))
                            .OrderBy(file => file)
                            .Select(file => new ConfigFile(new FileSource(file)))
                            .ToList();
        }
    }
}
