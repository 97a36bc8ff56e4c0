/*
 * WorkspaceFile is an item backed by a single file whose path is FullPath. Rename moves the file
 * while keeping its extension, removing deletes it, copying copies it into the destination
 * folder's BaseDirectory, and a parent rename rebuilds the path under the new parent.
 */
using Intel.NORLAVEX.Common.Utilities;
using System.IO;

namespace Intel.NORLAVEX.Framework.DocumentModel
{
    public class WorkspaceFile : WorkspaceItem, IWorkspaceFile
    {
        public WorkspaceFile(ItemType type)
            : base(type)
        {
            this.SetAttributes(IWorkspaceItemAttributes.CAN_REMOVE | IWorkspaceItemAttributes.CAN_RENAME | IWorkspaceItemAttributes.CAN_COPY | IWorkspaceItemAttributes.FILESYSTEM_MAPPED);
        }

        public override bool Rename(string newname)
        {
            string name = Path.GetFileNameWithoutExtension(FullPath);
            string dir = Path.GetDirectoryName(FullPath);
            string ext = Path.GetExtension(FullPath);
            // Example: FullPath C:\p\a.txt and newname b give C:\p\b.txt. An unchanged path
            // returns true without base.Rename, and File.Move throws if the target already exists.
            string path = Path.Combine(dir, newname + ext);

            if (path == this.FullPath)
            {
                return true;   //no change needed
            }
            File.Move(this.FullPath, path);
            this.FullPath = path;
            
            return base.Rename(newname);
        }


        public static IWorkspaceItem Create(IFolder basedir, string name)
        {
            string path = Path.Combine(basedir.BaseDirectory, name);
            // File.Create makes an empty file, truncating an existing one; the stream is closed at
            // once. Name drops the extension, while the file keeps the name as given.
            File.Create(path).Dispose();
            var item = new WorkspaceFile(PredefinedTypes.GENERAL) {FullPath = path, Name = Path.GetFileNameWithoutExtension(name)};
            basedir.AddChild(item);
            return item;
        }


        //Events
        protected override void OnParentRenamed(IWorkspaceItem item, WorkspaceItemEventArgs e)
        {
            if (this.Parent == null || string.IsNullOrEmpty(FullPath))
            {
                return;
            }

            // Keeps the file name and places it under the parent's current BaseDirectory.
            FullPath =  Path.Combine(Parent.BaseDirectory, Path.GetFileName(FullPath) );
            OnRenamed();
        }

        protected override void RemoveAssociatedData()
        {
            base.RemoveAssociatedData();
            // File.Delete does not throw when the file is already missing.
            File.Delete(FullPath);
        }

        protected override bool CopyAssociatedData(IFolder dest_folder, IWorkspaceItem dest_item)
        {
            if (!base.CopyAssociatedData(dest_folder, dest_item))
            {
                return false;
            }

            // The new name gets this file's extension, and File.Copy overwrites an existing
            // target.
            string path = Path.Combine(dest_folder.BaseDirectory, dest_item.Name + Path.GetExtension(FullPath));

            File.Copy(FullPath, path, true);
            dest_item.FullPath = path;
            
            return true;
        }
    }
}
