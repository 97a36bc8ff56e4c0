/*
 * Exported under the "Application", "User" and "ThermalProject" contract names, this catalog
 * source takes its folder name and file extension from ConfigSettings and tags items with the
 * thermal policy item type.
 */
using System.ComponentModel.Composition;
using Intel.NORLAVEX.Common;
using Intel.NORLAVEX.Framework.Library;
using Intel.NORLAVEX.TTC.Models.DocumentModel;

namespace Intel.NORLAVEX.TTC.Models.LibrarySources
{
    [Export("Application", typeof(ILibraryCatalogSource))]
    [Export("User", typeof(ILibraryCatalogSource))]
    [Export("ThermalProject", typeof(ILibraryCatalogSource))]
    public class ThermalPolicies : LibraryCatalogSource
    {
        public ThermalPolicies()
            : base(ConfigSettings.ThermalManagementPolicyFolderName, "*." + ConfigSettings.ThermalManagementPolicyFileExtension)
        {
            ItemType = ThermalPolicyItem.ITEM_TYPE.Name;
        }
    }
}
