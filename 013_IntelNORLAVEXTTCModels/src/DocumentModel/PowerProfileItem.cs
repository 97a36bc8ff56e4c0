using System.IO;
using Intel.NORLAVEX.Common;
using Intel.NORLAVEX.Framework.DocumentModel;
using Intel.NORLAVEX.TTC.Interfaces.DocumentModel;
using Intel.NORLAVEX.TTC.Models.PowerProfile;
using Intel.NORLAVEX.Common.Extensions;
using Intel.NORLAVEX.Common.Utilities;

namespace Intel.NORLAVEX.TTC.Models.DocumentModel
{
    public class PowerProfileItem : WorkspaceFile
    {
        /// <summary>
        /// The NORLAVEX ItemType for the PowerProfileItem object
        /// </summary>
        public static readonly ItemType ITEM_TYPE;

        #region Constructors
        /// <summary>
        /// Static Constructor
        /// </summary>
        static PowerProfileItem()
        {
            // The static constructor registers this item type once, before any instance or import
            // is made.
            ITEM_TYPE = ItemType.Register("document/power-profile", ".xml", "/Common;component/Images/16x16/power-profile.png");

            ITEM_TYPE.Parameters = new IItemTypeParameters[]
            {
                new XmlItemTypeParameters("PowerProfileDefinition"),
                new ThermalProjectWorkspaceContextParameters()
            };

            // The import handler is attached here, so importing a power profile goes through
            // Import.
            ITEM_TYPE.Import = Import;
            ITEM_TYPE.ImportDisplayName = "Power Profiles";
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public PowerProfileItem()
            : base(ITEM_TYPE)
        {
        }
        #endregion

        #region Static
        /// <summary>
        /// Creates and initializes an item of this type and adds it to 'folder'.
        /// </summary>
        /// <param name="parent">Folder to add the new item into</param>
        /// <returns>The new PowerProfileItem</returns>
        public static PowerProfileItem Create(IFolder parent, string name)
        {
            PowerProfileItem item = new PowerProfileItem
            {
                Name = name,
                FullPath = Path.Combine(parent.BaseDirectory, name + "." + ConfigSettings.PowerProfileDefinitionFileExtension)
            };

            //set initial data
            PowerProfileDefinition data = new PowerProfileDefinition();

            // A new profile starts out linked to the project's characterization, when the project
            // has one.
            var project = parent.Owner<IThermalProject>(false);
            if (project != null && project.Characterization != null)
            {
                data.SelectedCharacterizationName = project.Characterization.CharacterizationFile.Name;
            }

            // The file is written before the item is added, so the item never points at a missing
            // file.
            data.Save(item.FullPath);

            parent.AddChild(item);

            return item;
        }

        /// <summary>
        /// Import a power profile from an external location.
        /// </summary>
        /// <param name="parent">Item to import it into</param>
        /// <param name="SourcePath">Path that's been selected</param>
        private static void Import(IWorkspaceItem parent, string SourcePath)
        {
            IFolder dest_folder = (IFolder)parent;
            // Make certain the folder exists.
            if (dest_folder is IThermalProject)
            {
                IFolder newFolder = dest_folder.GetChild("Power Profiles") as IFolder;
                if (newFolder == null)
                {
                    newFolder = Folder.Create(dest_folder, "Power Profiles");
                }

                dest_folder = newFolder;
            }

            // A new name is picked so an existing profile is not overwritten. That makes the
            // overwrite flag on the copy below have no effect in practice.
            string destFileName = FileUtilities.PickNewName(
                dest_folder.BaseDirectory,
                Path.GetFileName(SourcePath));
            string destinationPath = Path.Combine(dest_folder.BaseDirectory, destFileName);

            File.Copy(SourcePath, destinationPath, true);

            PowerProfileItem item = new PowerProfileItem
            {
                Name = Path.GetFileNameWithoutExtension(destFileName),
                FullPath = destinationPath
            };
            dest_folder.AddChild(item);
        }
        #endregion
    }
}
