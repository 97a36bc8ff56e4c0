/*
 * Exported under the "User" and "Application" contract names, this catalog source is named
 * "PowerBossCharacterizations", matches "*.xml" files and tags entries with the literal item type
 * "document/powerbosscharacterization".
 */
using System.ComponentModel.Composition;
using Intel.NORLAVEX.Framework.Library;

namespace Intel.NORLAVEX.TTC.Models.LibrarySources
{
    [Export("User", typeof(ILibraryCatalogSource))]
    [Export("Application", typeof(ILibraryCatalogSource))]
    public class PowerBossCharacterizations : LibraryCatalogSource
    {
        public PowerBossCharacterizations()
            : base("PowerBossCharacterizations", "*.xml")
        {
            ItemType = "document/powerbosscharacterization";
        }
    }
}
