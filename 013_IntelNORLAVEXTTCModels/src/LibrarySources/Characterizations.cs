/*
 * Exported to MEF under the "User" and "Application" contract names, this catalog source is named
 * "Characterizations", matches "*.xml" files and tags its entries with the characterization item
 * type.
 */
using System.ComponentModel.Composition;
using Intel.NORLAVEX.Framework.Library;
using Intel.NORLAVEX.TTC.Models.DocumentModel;

namespace Intel.NORLAVEX.TTC.Models.LibrarySources
{
    [Export("User", typeof(ILibraryCatalogSource))]
    [Export("Application", typeof(ILibraryCatalogSource))]
    public class Characterizations : LibraryCatalogSource
    {
        public Characterizations()
            : base("Characterizations", "*.xml")
        {
            ItemType = CharacterizationItem.ITEM_TYPE.Name;
        }
    }
}
