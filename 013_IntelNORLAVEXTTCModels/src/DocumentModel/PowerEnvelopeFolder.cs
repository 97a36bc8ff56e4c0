using System.IO;
using System.Xml;
using Intel.NORLAVEX.Common.Extensions;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.Framework.DocumentModel;
using Intel.NORLAVEX.TTC.Models.PowerEnvelope;

namespace Intel.NORLAVEX.TTC.Models.DocumentModel
{
    /// <summary>
    /// A folder holding a Settings.xml file, with at most one results folder kept as its first
    /// child.
    /// </summary>
    public class PowerEnvelopeFolder : Folder
    {
        #region Constants
        private const string SETTINGS_FILE = "Settings.xml";
        #endregion

        #region Properties
        /// <summary>
        /// The simulation folder for this power envelope
        /// </summary>
        public PowerEnvelopeResultFolder Results
        {
            // Results are looked up by position only: the first child, or null if that child is
            // another type.
            get
            {
                if (Children.Count == 0)
                {
                    return null;
                }

                return Children[0] as PowerEnvelopeResultFolder;
            }
            // Setting Results replaces whatever child is at index 0 rather than adding another
            // one.
            set
            {
                if (Children.Count == 0)
                {
                    Children.Add(value);
                }
                else
                {
                    Children[0] = value;
                }
            }
        }
        #endregion


        /// <summary>
        /// Constructor
        /// </summary>
        public PowerEnvelopeFolder() : base(ITEM_TYPE)
        {
        }


        #region Static Methods
        /// <summary>
        /// Creates a powerenvelopefolder
        /// </summary>
        public static PowerEnvelopeFolder Create(IFolder parent, string name)
        {
            PowerEnvelopeFolder tempFolder = new PowerEnvelopeFolder { Name = name };
            // The directory is created before the settings file is written into it.
            tempFolder.Create(Path.Combine(parent.BaseDirectory, name));

            // Generate Settings file
            PowerEnvelopeSettings settings = new PowerEnvelopeSettings();
            settings.ToXml(Path.Combine(tempFolder.BaseDirectory, SETTINGS_FILE));

            // The folder joins the parent only after its files exist.
            parent.AddChild(tempFolder);
            return tempFolder;
        }

        /// <summary>
        /// When overridden in a derived class, returns an Xml element representing the items
        /// xml representation.
        /// </summary>
        /// <param name="doc">The Document object that will own the node</param>
        /// <returns>The created XmlElement</returns>
        protected override XmlElement CreateXmlNode(XmlDocument doc)
        {
            return doc.CreateElement("PowerEnvelope");
        }

        /// <summary>
        /// Should be called whenever a WorkspaceItem is being copied.  Derived classes should call this method to copy any data
        /// that is associated with itself and any child items that may exist.
        /// </summary>
        /// <param name="dest_folder">The destination folder</param>
        /// <param name="dest_item">The uninitialized destination item.  The actual name of the item is used to define what to name the data in the destination folder</param>
        /// <returns>True if success</returns>
        protected override bool CopyAssociatedData(IFolder dest_folder, IWorkspaceItem dest_item)
        {
            if (!base.CopyAssociatedData(dest_folder, dest_item))
            {
                return false;
            }

            var dest_powerEnvelopeFolder = dest_item as PowerEnvelopeFolder;
            // A copy fails with an exception if the source folder has no Settings.xml.
            File.Copy(Path.Combine(this.BaseDirectory, SETTINGS_FILE),
                Path.Combine(dest_powerEnvelopeFolder.BaseDirectory, SETTINGS_FILE), true);
            return true;
        }

        #endregion Static Methods

        #region Internal Properties
        /// <summary>
        /// The NORLAVEX ItemType for the PowerEnvelopeFolder object
        /// </summary>
        public static readonly ItemType ITEM_TYPE = ItemType.Register("folder/power-envelope", "", "/Common;component/Images/16x16/power-envelope.png");
        #endregion
    }
}
