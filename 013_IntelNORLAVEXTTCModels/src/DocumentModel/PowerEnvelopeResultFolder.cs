/*
 * Rebuilds a results folder tree from a list of subdirectory names. Each name becomes a child
 * folder under this folder's base directory. A Results item is added under that child only when
 * its directory holds a Results.csv file.
 */
using System.Collections.Generic;
using Intel.NORLAVEX.Framework.DocumentModel;
using System.IO;

namespace Intel.NORLAVEX.TTC.Models.DocumentModel
{
    /// <summary>
    /// The folder is shown collapsed by default in the workspace tree.
    /// </summary>
    [WorkspaceItemDisplayAttribute(DefaultExpanded = false)]
    public class PowerEnvelopeResultFolder : Folder
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PowerEnvelopeResultFolder()
            : base(ITEM_TYPE)
        {
        }

        /// <summary>
        /// Reloads the folder contents with the contents of the specified folder
        /// </summary>
        public void Populate(IEnumerable<string> subdirs)
        {
            Clear();
            foreach(string dir in subdirs)
            {
                // Each entry is combined with BaseDirectory, so "Run1" becomes BaseDirectory\Run1.
                // If the entry is already a rooted path, Path.Combine returns it unchanged.
                Folder tempSimFolder = new Folder { Name = dir, FullPath=Path.Combine(BaseDirectory, dir) };
                AddChild(tempSimFolder);
                // The check reads the child's BaseDirectory after AddChild. A directory without
                // Results.csv still gets a child folder, just with no Results item.
                if (File.Exists(Path.Combine(tempSimFolder.BaseDirectory, "Results.csv")))
                {
                    tempSimFolder.AddChild(new SimulationResultsItem { Name = "Results", FullPath = Path.Combine(tempSimFolder.BaseDirectory, "Results.csv") });
                }
            }
        }

        #region Internal Properties
        /// <summary>
        /// The NORLAVEX ItemType for the PowerEnvelopeResultFolder object
        /// </summary>
        public static readonly ItemType ITEM_TYPE = ItemType.Register("folder/power-envelope-results", "", "/Common;component/Images/16x16/power-envelope-results.png");
        #endregion
    }
}
