/*
 * Folder ties a workspace item to a directory on disk: Create makes the directory, Rename moves
 * it, removing deletes it recursively and copying makes the target directory. FullPath is the
 * directory itself and, through FolderBase.BaseDirectory, is also the path into which children's
 * names are combined. When the parent is renamed, the path is rebuilt under the parent's new
 * BaseDirectory.
 */
using Intel.NORLAVEX.Common.Utilities;
using System.IO;

namespace Intel.NORLAVEX.Framework.DocumentModel
{
    public class Folder : FolderBase
    {
        public Folder() : this(PredefinedTypes.FOLDER)
        {

        }

        public Folder(ItemType type)
            : base(type)
        {
            this.SetAttributes(IWorkspaceItemAttributes.CAN_REMOVE | IWorkspaceItemAttributes.CAN_RENAME | IWorkspaceItemAttributes.CAN_COPY | IWorkspaceItemAttributes.FILESYSTEM_MAPPED);
        }

        /// <summary>
        /// Adding to parent.Children, when the parent is a FolderBase, sets the new folder's Parent
        /// through that collection's change handler and marks the parent Modified.
        /// </summary>
        public static Folder Create(IFolder parent, string name)
        {
            Folder item = new Folder();
            item.Create(Path.Combine(parent.BaseDirectory, name));
            parent.Children.Add(item);
            return item;
        }

        public override void Create(string path)
        {
            path = Path.GetFullPath(path);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            this.FullPath = path;
            this.Name = Path.GetFileName(path);
            this.SetAttributes(IWorkspaceItemAttributes.FILESYSTEM_MAPPED);
        }
        
        /// <summary>
        /// Example: BaseDirectory C:\w\a and newname b give newdir C:\w\b. An unchanged path
        /// returns true without calling base.Rename, and Directory.Move throws if C:\w\b already
        /// exists.
        /// </summary>
        public override bool Rename(string newname)
        {
            string olddir = this.BaseDirectory;
            string dir = Path.GetDirectoryName(this.BaseDirectory);
            string newdir = Path.Combine(dir, newname);

            if (olddir == newdir)
            {
                return true;
            }

            Directory.Move(olddir, newdir);
            this.FullPath = newdir;
           

            return base.Rename(newname);
        }

        
        //Events
        protected override void RemoveAssociatedData()
        {
            // Deletes the directory with all its contents; any exception is swallowed, so a failed
            // delete is not reported.
            if (!string.IsNullOrEmpty(FullPath) && Directory.Exists(FullPath))
            {
                try
                {
                    Directory.Delete(FullPath, true);
                }
                catch
                {

                }
            }
        }

        protected override bool CopyAssociatedData(IFolder dest_folder, IWorkspaceItem dest_item)
        {
            if (!base.CopyAssociatedData(dest_folder, dest_item))
            {
                return false;
            }

            // Only the empty directory is made here; FolderBase.Copy copies each child item
            // separately into the copy.
            string path = Path.Combine(dest_folder.BaseDirectory, dest_item.Name);

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            dest_item.FullPath = path;

            return true;
        }

        protected override void OnParentRenamed(IWorkspaceItem item, WorkspaceItemEventArgs e)
        {
            if (this.Parent == null || string.IsNullOrEmpty(FullPath))
            {
                return;
            }

            // Keeps its own last path segment and moves it under the parent's current
            // BaseDirectory, then calls OnRenamed.
            FullPath = Path.Combine(Parent.BaseDirectory, Path.GetFileName(FullPath));

            OnRenamed();
        }
    }
}
