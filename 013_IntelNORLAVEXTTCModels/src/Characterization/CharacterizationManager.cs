/*
 * Exports itself through MEF as the ICharacterizationManager and loads the characterization config
 * files when it is constructed. It finds them with ConfigFile.GetApplicationConfigFiles, using the
 * characterization folder name and file extension from ConfigSettings, and exposes them as an
 * observable collection.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using Intel.NORLAVEX.Common;
using Intel.NORLAVEX.Common.Extensions;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;

namespace Intel.NORLAVEX.TTC.Models.Characterization
{
    [Export(typeof(ICharacterizationManager))]
    public class CharacterizationManager : ICharacterizationManager
    {
        public ObservableCollection<ConfigFile> Characterizations { get; protected set; }

        public CharacterizationManager()
        {
            // The folder lookup happens only here; after construction, only a derived class can
            // replace the collection, through the protected setter.
            Characterizations = ConfigFile.GetApplicationConfigFiles(ConfigSettings.CharacterizationFolderName,
                                                                        ConfigSettings.
                                                                            CharacterizationFileExtension)
                                            .ToObservableCollection();
        }
    }
}
