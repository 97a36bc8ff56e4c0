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

    /// <summary>
    /// Provides detail about how a workspace item behaves.
    /// </summary>
    /// <remarks>
    /// When documents or attributes are added or removed, the presence of these flags will determine
    /// if they can be eradicated.  As well, any copy or move operation will examine these
    /// flags in order to determine if it is permissible.  For instance, mapped projects
    /// typically have neither the CAN_COPY, CAN_REMOVE or CAN_ADD flag, while a "local" project can have
    /// all three.
    /// </remarks>
    [System.Flags]
    public enum IWorkspaceItemAttributes {
        /// <summary>
        /// Specifies that the item can be removed from the workspace
        /// </summary>
        CAN_REMOVE = 0x1,
        /// <summary>
        /// Specifies that the item can be renamed
        /// </summary>
        CAN_RENAME = 0x2,
        /// <summary>
        /// Specifies that the item can be copied out to a new location on disk
        /// </summary>
        CAN_COPY = 0x4,
        /// <summary>
        /// Specifies that the item's contents are persisted to the file system, either in
        /// part or as a whole
        /// </summary>
        /// <remarks>
        /// If the contents of an item are mapped onto the filesystem in any way, this flag
        /// should be set, regardless of the type of mapping.  Absolute paths can be used
        /// to reliably persist settings for a mapped item.
        /// </remarks>
        FILESYSTEM_MAPPED = 0x10,
        /// <summary>
        /// Specifies that this item is not persisted in a solution file, but should be persisted
        /// with its item's parent
        /// </summary>
        /// <remarks>
        /// An example of a persistency parent is a project file, which may have the contents of attributes
        /// or configurations that are parented therein.
        /// </remarks>
        PERSISTENCY_PARENT = 0x20,
        /// <summary>
        /// Specifies that the item can be selected in the workspace tree
        /// </summary>
        Selectable = 0x40,
        /// <summary>
        /// Specifies that the item is shown to the user although the workspace owns it
        /// </summary>
        Public = 0x80,
        /// <summary>
        /// Specifies that the item is opened in an editor that can change it
        /// </summary>
        IS_EDITABLE_ITEM = 0x100,
        /// <summary>
        /// Specifies that the item's data can be read as an ordinary document
        /// </summary>
        Readable = 0x200,
        /// <summary>
        /// Specifies that the item's data can be written as an ordinary document
        /// </summary>
        Writable = 0x400,
        /// <summary>
        /// Specifies that the item is shown but cannot be used
        /// </summary>
        Disabled = 0x800,
        /// <summary>
        /// Specifies that the item belongs to the workspace it is shown in
        /// </summary>
        HAS_OWNING_WORKSPACE = 0x1000,
        /// <summary>
        /// Specifies that the item's library path is written relative, with the library name as prefix
        /// </summary>
        LIBRARY_PATH_IS_RELATIVE_PLUS_PREFIX = 0x2000,
        /// <summary>
        /// Specifies that the item makes its own files on disk when it is created
        /// </summary>
        CREATE_ON_DISK = 0x4000,
        /// <summary>
        /// Every attribute
        /// </summary>
        AllAttributes = ~0
    }

    /// <summary>
    /// Result a tree visitor returns for each item to steer the walk. SKIP prunes only the current
    /// item's subtree and the walk goes on with its siblings, while STOP ends the walk entirely.
    /// CONTINUE is the default value, so a zeroed status keeps walking.
    /// </summary>
    public enum VisitStatus {
        /// <summary>
        /// Continue walking the tree
        /// </summary>
        CONTINUE,
        /// <summary>
        /// Skip this item's children
        /// </summary>
        SKIP,
        /// <summary>
        /// Stop any further processing on the tree
        /// </summary>
        STOP
    };
    /// <summary>
    /// Represents a handler for any set of changes to the state of a workspace item.
    /// </summary>
    public delegate void WorkspaceItemEventHandler(IWorkspaceItem item, WorkspaceItemEventArgs e);
}
