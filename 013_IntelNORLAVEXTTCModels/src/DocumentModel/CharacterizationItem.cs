using System.IO;
using System.Xml;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.Common.Extensions;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.Framework.DocumentModel;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.TTC.Interfaces.DocumentModel;

namespace Intel.NORLAVEX.TTC.Models.DocumentModel
{
    /// <summary>
    /// A workspace item that points at one characterization file and keeps its path in the project
    /// XML.
    /// </summary>
    public class CharacterizationItem : WorkspaceItem, ICharacterizationItem
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CharacterizationItem()
            : base(ITEM_TYPE)
        {
            // The item is enabled, and it can be deleted and renamed.
            Attributes &= ~IWorkspaceItemAttributes.Disabled;
            Attributes |= IWorkspaceItemAttributes.CAN_REMOVE | IWorkspaceItemAttributes.CAN_RENAME;
            Name = "Characterization";
        }

        #region Properties
        /// <summary>
        /// The ConfigFile that holds the Characterization interface instance
        /// </summary>
        private ConfigFile _CharacterizationFile;

        /// <summary>
        /// Gets or sets characterization file.
        /// </summary>
        public ConfigFile CharacterizationFile
        {
            get { return _CharacterizationFile; }
            // Setting the file also moves FullPath to the file's location, but only when the file
            // is not null.
            set
            {
                _CharacterizationFile = value;
                if (_CharacterizationFile != null)
                {
                    FullPath = _CharacterizationFile.Location;
                }
            }
        }
        #endregion

        #region Interface Functions
        /// <summary>
        /// Used to reload the item from file.
        /// </summary>
        public void Reload()
        {
            // Builds a new ConfigFile, which drops the cached model so the next access reads the
            // file from disk.
            CharacterizationFile = new ConfigFile(CharacterizationFile.Source);
        }

        #endregion //Interface Functions

        #region Workspace Item Overrides
        /// <summary>
        /// The given XmlElement should be filled with data that can be used to
        /// recreate the item's state.
        /// </summary>
        /// <param name="elem">Xml Element holding the state</param>
        protected override void SaveState(XmlElement elem)
        {
            base.SaveState(elem);
            elem.SetAttribute("Path", CharacterizationFile.Location);
        }

        /// <summary>
        /// Reverse of SaveState
        /// </summary>
        /// <param name="elem">Xml Element holding the state</param>
        protected override void RestoreState(XmlElement elem)
        {
            base.RestoreState(elem);
            // Only the location is restored, and the model loads lazily the first time it is
            // needed.
            CharacterizationFile = new ConfigFile { Location = elem.GetAttribute("Path") };
        }

        /// <summary>
        /// When overridden in a derived class, returns an Xml element representing the items
        /// xml representation.
        /// </summary>
        /// <param name="doc">The Document object that will own the node</param>
        /// <returns>The created XmlElement</returns>
        protected override XmlElement CreateXmlNode(XmlDocument doc)
        {
            return doc.CreateElement("Characterization");
        }

        /// <summary>
        /// If the item has data associated with it, then this method returns true if the
        /// data was successfully copied to the dest folder and name
        /// </summary>
        protected override bool CopyAssociatedData(IFolder dest_folder, IWorkspaceItem dest_item)
        {
            // The base copy runs first. If it fails, nothing is copied here.
            if (!base.CopyAssociatedData(dest_folder, dest_item))
            {
                return false;
            }
            string destFolderPath = dest_folder.BaseDirectory;
            string srcCharacterizationFolderPath = Path.GetDirectoryName(CharacterizationFile.Location);
            string characterizationFilePath = Path.Combine(destFolderPath, dest_item.Name + Path.GetExtension(CharacterizationFile.Location));
            // A characterization at the top level that keeps its default name takes the project
            // name as its file name, but only when that name can be used as a file name.
            if (dest_folder.Parent == null && dest_item.Name == "Characterization")
            {
                // Update file name based on project name
                string projectName = CharacterizationFile.GetCharacterization().GetInformation().Name;
                projectName = (projectName == null ? "" : projectName.Trim());
                if (!string.IsNullOrEmpty(projectName) && FileUtilities.IsValidFileName(projectName))
                {
                    characterizationFilePath = Path.Combine(destFolderPath, projectName + Path.GetExtension(CharacterizationFile.Location));
                }
            }

            // Copy the characterization file, overwriting any existing one
            File.Copy(CharacterizationFile.Location, characterizationFilePath, true);
            (dest_item as CharacterizationItem).CharacterizationFile = new ConfigFile(new FileSource(characterizationFilePath));

            // Create Images folder to copy layout images into since copying the handler directly doesn't save images
            Directory.CreateDirectory(Path.Combine(destFolderPath, "Images"));
            var characterization = CharacterizationFile.GetCharacterization();

            string tempSrcCharacterizationImagePath;
            string tempDestCharacterizationImagePath;
            // A null image name makes Path.Combine throw. Images that do not exist are skipped.
            foreach (var fileName in new string[] { characterization.FrontLayoutImageName, characterization.BackLayoutImageName })
            {
                tempSrcCharacterizationImagePath = Path.Combine(srcCharacterizationFolderPath, "Images", fileName);
                tempDestCharacterizationImagePath = Path.Combine(destFolderPath, "Images", fileName);
                if (File.Exists(tempSrcCharacterizationImagePath))
                {
                    File.Copy(tempSrcCharacterizationImagePath, tempDestCharacterizationImagePath, true);
                }
            }
            return true;
        }
        #endregion //Workspace Item Overrides

        #region Internal Properties
        /// <summary>
        /// The NORLAVEX ItemType for the CharacterizationItem object
        /// </summary>
        public static readonly ItemType ITEM_TYPE = ICharacterizationItemType.ITEM_TYPE;
        #endregion
    }
}
