/*
 * Exported under the "User", "Application", "PowerBossProject" and "ThermalProject" contract
 * names, this catalog source takes its folder name and file extension from ConfigSettings and tags
 * items with the power profile item type.
 */
using System.ComponentModel.Composition;

using Intel.NORLAVEX.Common;
using Intel.NORLAVEX.Framework.Library;
using Intel.NORLAVEX.TTC.Models.DocumentModel;

namespace Intel.NORLAVEX.TTC.Models.LibrarySources
{
    [Export("User", typeof(ILibraryCatalogSource))]
    [Export("Application", typeof(ILibraryCatalogSource))]
    [Export("PowerBossProject", typeof(ILibraryCatalogSource))]
    [Export("ThermalProject", typeof(ILibraryCatalogSource))]
    public class PowerProfiles : LibraryCatalogSource
    {
        public PowerProfiles()
            : base(ConfigSettings.PowerProfileFolderName, "*." + ConfigSettings.PowerProfileDefinitionFileExtension)
        {
            ItemType = PowerProfileItem.ITEM_TYPE.Name;
        }
    }
}
