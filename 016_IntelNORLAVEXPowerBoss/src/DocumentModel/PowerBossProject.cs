using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.Framework.DocumentModel;
using Intel.NORLAVEX.PowerBoss.XMLClass;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Xml;

namespace Intel.NORLAVEX.PowerBoss.DocumentModel
{
    public class PowerBossProject : Framework.DocumentModel.Project, Intel.NORLAVEX.TTC.Interfaces.DocumentModel.IPowerBossProject, INotifyPropertyChanged
    {
        #region Public Members and APIs

        /// <summary>
        /// Getting returns null without a characterization item; setting null or setting after one
        /// exists does nothing.
        /// </summary>
        public PowerBossData Platform
        {
            get
            {
                if (Characterization == null)
                {
                    return null;
                }
                return Characterization.CharacterizationFile.GetCharacterization();
            }

            set
            {
                if (value != null)
                {
                    if (Characterization == null)
                    {
                        // Inserted first among children, and its ConfigFile carries the given
                        // model so no reload from disk happens.
                        Children.Insert(0, Characterization = new PowerBossCharacterizationItem() as TTC.Interfaces.DocumentModel.IPowerBossCharacterizationItem);
                        (Characterization as PowerBossCharacterizationItem).CharacterizationFile = new ConfigFile(value.Source)
                        {
                            ModelInstance = value
                        };
                    }

                }
            }

        }

        public new TTC.Interfaces.DocumentModel.IPowerBossCharacterizationItem Characterization
        {
            get; protected set;
        }


        #endregion

        #region Constructor

        /// <summary>
        /// Clearing CREATE_ON_DISK stops the project itself from making its own files on disk.
        /// </summary>
        public PowerBossProject() : base(TTC.Interfaces.DocumentModel.IPowerBossProjectType.ITEM_TYPE)
        {
            // PowerBoss projects are partial library items, it uses characterization as a library item which will appear
            // in the library section of the tree view
            // However the Project itself is not a library and should not (cannot) create cadence lit on disc
            this.ClearAttributes(IWorkspaceItemAttributes.CREATE_ON_DISK);
        }


        #endregion

        #region External APIs

        // this is public since this is the way to create a project from Scratch...
        // only other way is from disc when the TOW is opened.
        public static PowerBossProject Create(IFolder parent, string name)
        {
            // create the project
            var project = new PowerBossProject();


            // For example, name "P1" gives "<parent base>\\P1\\P1.tdsproj".
            var path = Path.Combine(parent.BaseDirectory, name, name + ".tdsproj");

            project.Create(path);

            // add it to the chils of the parent
            parent.Children.Add(project);

            // determine if this is a singleton project, if so make the workspace
            // icon different
            var workspace = project.Owner<IWorkspace>();
            if (workspace != null)
            {
                int count = 0;

                // Walks only through the workspace and folders, counting projects without
                // descending into them.
                workspace.VisitSubtreeExt((item) =>
                {
                    if (item == workspace)
                    {
                        return VisitStatus.CONTINUE;
                    }
                    if (item.ItemType == PredefinedTypes.FOLDER || item.ItemType == PredefinedTypes.FOLDER_BASE)
                    {
                        return VisitStatus.CONTINUE;
                    }

                    if (item is IProject)
                    {
                        count++;
                    }

                    return VisitStatus.SKIP;
                });

                // A lone project in the workspace is tagged white.
                if (count == 1)
                {
                    project.ColorTag = Colors.White;

                }

            }

            return project;
        }

        #endregion

        #region Renaming

        /// <summary>
        /// Takes the data file's relative path before renaming, because base.Rename moves
        /// BaseDirectory; files outside the project directory are left as they are.
        /// </summary>
        public override bool Rename(string newname)
        {
            string relative_path = null;

            if (Characterization != null && FileUtilities.IsInSubDirectory(Characterization.CharacterizationFile.Source.FullPath, BaseDirectory))
            {
                relative_path = FileUtilities.GetRelativePath(Characterization.CharacterizationFile.Source.FullPath, BaseDirectory);
            }

            if (!base.Rename(newname))
            {
                return false;
            }

            // Rebuilds the file reference under the new base directory while keeping the loaded
            // model, so nothing is read again.
            if (relative_path != null && Characterization != null)
            {
                // fix up the path to the characterization so TTC doesn't bark...
                var data = Characterization.CharacterizationFile.ModelInstance;
                (Characterization as PowerBossCharacterizationItem).CharacterizationFile = new ConfigFile(new FileSource(Path.Combine(BaseDirectory, relative_path)))
                {
                    ModelInstance = data
                };
            }

            return true;
        }

        #endregion

        #region Serialization

        /// <summary>
        /// The characterization element is added before the base state and only when the file has a
        /// source.
        /// </summary>
        protected override void SaveState(XmlElement elem)
        {
            // PowerBoss
            if (Characterization != null && Characterization.CharacterizationFile.Source != null)
            {
                // Characterization
                var cha_elem = elem.OwnerDocument.CreateElement("PowerBossCharacterization");
                // The path is formatted against BaseDirectory so it is still found after the
                // project moves.
                cha_elem.SetAttribute("Path", Framework.Library.LibraryPathResolver.Format(Characterization.CharacterizationFile.Source, BaseDirectory));
                elem.AppendChild(cha_elem);
            }

            base.SaveState(elem);
        }

        /// <summary>
        /// Loading happens before base.RestoreState; Platform then inserts the characterization
        /// item first among the children.
        /// </summary>
        protected override void RestoreState(XmlElement elem)
        {
            // Characterization
            var cha_elem = elem.GetChildElement("PowerBossCharacterization");

            if (cha_elem != null)
            {
                var post_lib_path = cha_elem.GetAttribute("Path");
                var file_source = Framework.Library.LibraryPathResolver.Parse(post_lib_path, BaseDirectory);

                // we set the programming file property to be a new config file based on the file source
                // we just constructed.   The property will load the file at this point
                var cha_file = new ConfigFile(file_source);
                // Only takes effect when no characterization item exists yet.
                Platform = cha_file.GetCharacterization();
            }

            base.RestoreState(elem);

        }





        /// <summary>
        /// The copy gets a new item sharing this project's ConfigFile instance rather than a copied
        /// file.
        /// </summary>
        protected override bool CopyAssociatedData(Framework.DocumentModel.IFolder dest_folder, Framework.DocumentModel.IWorkspaceItem dest_item)
        {
            // call the base class on thie one, too...
            if (!base.CopyAssociatedData(dest_folder, dest_item))
            {
                return false;
            }

            if (Characterization != null)
            {
                var copy = dest_item as PowerBossProject;

                if (copy != null)
                {
                    // the item that was copied...  copy the library item for the characterization to the new file
                    var cha_item = new PowerBossCharacterizationItem { CharacterizationFile = Characterization.CharacterizationFile };
                    copy.Characterization = cha_item;
                    copy.AddChild(cha_item);

                }
            }

            return true;
        }

        #endregion
    }
}
