/*
 * Declares the workspace root, a folder-like item with an active item, open and save by filename,
 * and a reset event. NotifyItemModified reports a changed item, and WorkspaceEditors calls it when
 * an editor saves.
 */
using System.ComponentModel;

namespace Intel.NORLAVEX.Framework.DocumentModel
{
    public delegate void WorkspaceItemImport(IWorkspaceItem Parent, string Path);

    /// <summary>
    /// Event handler for when a workspace is reset
    /// </summary>
    public delegate void WorkspaceResetHandler(IWorkspace workspace);

    public interface IWorkspace : IFolder, IWorkspaceItem, INotifyPropertyChanged
    {
        event WorkspaceResetHandler WorkspaceReset;
        event WorkspaceItemEventHandler ItemModified;

        IWorkspaceItem ActiveItem { get; set; }

        void Open(string filename);
        void Save();

        void NotifyItemModified(IWorkspaceItem item);
    }
}
