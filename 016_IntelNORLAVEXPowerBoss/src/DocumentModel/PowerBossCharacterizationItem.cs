using Intel.NORLAVEX.Common.Models;
using System.ComponentModel;
using System.IO;
using System.Security.AccessControl;
using System.Xml;

namespace Intel.NORLAVEX.PowerBoss.DocumentModel
{
    /// <summary>
    /// Workspace item that points at the characterization data file and keeps that file's path in
    /// FullPath.
    /// </summary>
    public class PowerBossCharacterizationItem : Framework.DocumentModel.WorkspaceItem, Intel.NORLAVEX.TTC.Interfaces.DocumentModel.IPowerBossCharacterizationItem, INotifyPropertyChanged
    {
        public static readonly Framework.DocumentModel.ItemType ITEM_TYPE = TTC.Interfaces.DocumentModel.IPowerBossCharacterizationItemType.ITEM_TYPE;
        private ConfigFile _CharacterizationFile;

        #region IPowerBossItem Implementation APIs
        public ConfigFile CharacterizationFile
        {
            get { return _CharacterizationFile; }

            // Setting null clears the file but leaves FullPath at its previous value.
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

        #region Constructor

        /// <summary>
        /// Clears the owning-workspace flag, then marks the item editable with a
        /// relative-plus-prefix library path.
        /// </summary>
        public PowerBossCharacterizationItem() : base(TTC.Interfaces.DocumentModel.IPowerBossCharacterizationItemType.ITEM_TYPE)
        {
            Attributes = Attributes & ~Framework.DocumentModel.IWorkspaceItemAttributes.HAS_OWNING_WORKSPACE;
            // we are going to set a nice default for the attributes here
            Attributes = Attributes | Framework.DocumentModel.IWorkspaceItemAttributes.IS_EDITABLE_ITEM | Framework.DocumentModel.IWorkspaceItemAttributes.LIBRARY_PATH_IS_RELATIVE_PLUS_PREFIX;

            Name = "PowerBossCharacterization";
        }

        #endregion

        #region External API's

        public void Reload()
        {
            // Builds a new ConfigFile from the same source, dropping the cached model so the next
            // GetCharacterization loads from disk.
            CharacterizationFile = new ConfigFile(CharacterizationFile.Source);

        }


        #endregion

        #region Serialization and Deserialization

        /// <summary>
        /// The path is written as the Path attribute so RestoreState can rebuild the file
        /// reference.
        /// </summary>
        protected override void SaveState(XmlElement elem)
        {
            base.SaveState(elem);
            elem.SetAttribute("Path", CharacterizationFile.Location);
        }

        protected override void RestoreState(XmlElement elem)
        {
            base.RestoreState(elem);

            // Only the location is restored; the model is loaded lazily on first
            // GetCharacterization.
            CharacterizationFile = new ConfigFile { Location = elem.GetAttribute("Path") };


        }
        protected override XmlElement CreateXmlNode(XmlDocument doc)
        {
            return doc.CreateElement("PowerBossCharacterization");
        }

        /// <summary>
        /// Copies the data file next to the destination, named after the destination item and
        /// keeping the original extension, then points the copy at it.
        /// </summary>
        protected override bool CopyAssociatedData(Framework.DocumentModel.IFolder dest_folder, Framework.DocumentModel.IWorkspaceItem dest_item)
        {
            // call the base class on thie one, too...
            if (!base.CopyAssociatedData(dest_folder, dest_item))
            {
                return false;
            }

            // copy the assoicated characterization file, which is a library...   for this to work there needs to be a characterization
            // file.
            var base_directory = dest_folder.BaseDirectory;

            var infile = Path.GetDirectoryName(CharacterizationFile.Location);

            // For example, item "Copy1" with source "a\\board.xml" writes "<dest
            // base>\\Copy1.xml".
            var outfile = Path.Combine(base_directory, dest_item.Name + Path.GetExtension(CharacterizationFile.Location));

            // this has an associated XML file on disc
            // which we will have to copy too

            // if this is a copy ctor from the same directory we may have file name issues
            // I think windows deals with it but JIC

            // Overwrites any existing file of the same name.
            System.IO.File.Copy(CharacterizationFile.Location, outfile, true);

            System.IO.File.SetAccessControl(outfile, System.IO.File.GetAccessControl(outfile, AccessControlSections.Owner));


            (dest_item as PowerBossCharacterizationItem).CharacterizationFile = new ConfigFile(new FileSource(outfile));
            // also create the Images directory, too!
            System.IO.Directory.CreateDirectory(Path.Combine(base_directory, "Images"));

            // Loads the source model if it is not loaded yet; the copy's model loads separately
            // from the new file.
            CharacterizationFile.GetCharacterization();
            return true;
        }

        #endregion
        public string SelectedPlateFormName { get; set; }
    }
}
