using System.ComponentModel;
using System.Xml;

namespace Intel.NORLAVEX.Framework.DocumentModel
{
    /// <summary>
    /// A node in the workspace tree. Unloaded also closes every editor attached to the item.
    /// </summary>
    public interface IWorkspaceItem : INotifyPropertyChanged
    {
        ItemType ItemType { get; }

        string Name { get; set; }
        string FullPath { get; set; }
        IFolder Parent { get; set; }
        IWorkspaceItemAttributes Attributes { get; set; }
        bool Modified { get; set; }

        event WorkspaceItemEventHandler PreviewRemove;
        event WorkspaceItemEventHandler Removed;
        event WorkspaceItemEventHandler Unloaded;
        event WorkspaceItemEventHandler Renamed;

        void Unload();
        /// <summary>
        /// Returns whether the item was removed. Force is meant to bypass the check that can block
        /// removal.
        /// </summary>
        bool Remove(bool force = false);
        bool Rename(string name);
        IWorkspaceItem Copy(IFolder destination, string new_name);
        XmlElement Serialize(XmlDocument doc);
        void Deserialize(XmlElement elem);
    }
    /// <summary>
    /// A workspace item that holds children in an observable collection, looked up by name with
    /// GetChild.
    /// </summary>
    public interface IFolder : IWorkspaceItem, INotifyPropertyChanged
    {
        string BaseDirectory { get; }

        System.Collections.ObjectModel.ObservableCollection<IWorkspaceItem> Children { get; }
        void Create(string fullpath);
        void AddChild(IWorkspaceItem result);
        void RemoveChild(IWorkspaceItem item);
        void Clear();

        IWorkspaceItem GetChild(string name);
    }
}
