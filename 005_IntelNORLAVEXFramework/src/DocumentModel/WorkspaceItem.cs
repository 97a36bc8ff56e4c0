/*
 * Holds a workspace entry's name, type, path, parent folder and attribute flags, and raises
 * property-change notifications and lifecycle events. Remove, Rename and Copy check the attribute
 * flags, then call protected virtual hooks that subclasses override: CanRemove,
 * RemoveAssociatedData, CopyAssociatedData, OnRenamed and CreateInstance. Serialize and
 * Deserialize write and read this state as XML attributes. A path is stored only for
 * filesystem-mapped items, and it is made relative to the parent folder's base directory when one
 * exists. Parent should be assigned before Deserialize, or a stored relative path is not resolved
 * against the parent's base directory.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Xml;

using Intel.NORLAVEX.Common.Utilities;

namespace Intel.NORLAVEX.Framework.DocumentModel
{
    public class WorkspaceItem : IWorkspaceItem, INotifyPropertyChanged
    {
        public ItemType ItemType
        {
            get { return mItemType; }
            set { mItemType = value; OnPropertyChanged("ItemType"); }
        }

        public string Name
        {
            get { return mName; }
            set { mName = value; OnPropertyChanged("Name"); }
        }

        public string FullPath
        {
            get { return mFullPath; }
            // Only FullPath and Modified skip the notification when the value is unchanged;
            // ItemType, Name and Attributes raise it on every assignment.
            set { if (value != mFullPath) { mFullPath = value; OnPropertyChanged("FullPath"); } }
        }

        public IFolder Parent
        {
            get { return mParent; }
            set
            {
                // Returning early here keeps a repeated assignment of the same parent from
                // subscribing to its Renamed event twice.
                if (mParent == value)
                    return;

                if (mParent != null)
                {
                    // The handler is detached from the old parent before the new one is attached,
                    // so the item only reacts to renames of its current parent.
                    mParent.Renamed -= OnParentRenamed;
                }

                mParent = value;

                if (mParent != null)
                {
                    mParent.Renamed += OnParentRenamed;
                }

                OnPropertyChanged("Parent");
            }
        }

        public IWorkspaceItemAttributes Attributes
        {
            get { return mAttributes; }
            set { mAttributes = value; OnPropertyChanged("Attributes"); }
        }

        public bool Modified
        {
            get { return mModified; }
            // The old value is compared before assigning so that PropertyChanged fires only on a
            // real change.
            set { bool changed = (mModified != value); mModified = value; if (changed) OnPropertyChanged("Modified"); }
        }

        public WorkspaceItem(ItemType type)
        {
            mItemType = type;
        }

		// INotifyPropertyChanged
		public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName) 
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event WorkspaceItemEventHandler PreviewRemove = null;
        public event WorkspaceItemEventHandler Removed = null;
        public event WorkspaceItemEventHandler Unloaded = null;
        public event WorkspaceItemEventHandler Renamed = null;

        public virtual void Unload()
        {
            if (Unloaded != null)
            {
                Unloaded(this, new WorkspaceItemEventArgs());
            }
        }

        /// <summary>
        /// Setting force skips both the CAN_REMOVE check and the PreviewRemove veto, but a missing
        /// parent still throws. The method returns false only when the removal is vetoed; otherwise
        /// it returns true.
        /// </summary>
        public virtual bool Remove(bool force)
        {
            if (mParent == null)
                throw new InvalidOperationException("Trying to remove an item not associated with a folder");

            if ((Attributes & IWorkspaceItemAttributes.CAN_REMOVE) == 0 && !force)
                throw new InvalidOperationException("IWorkspaceItem.Remove() called on an item without REMOVABLE attribute");

            if (!force && !CanRemove())
            {
                return false;
            }

            // The steps run in a fixed order: associated data is deleted, then Unloaded fires,
            // then the item is detached from its parent, and Removed fires last, after the item
            // has left its folder.
            if ((Attributes & IWorkspaceItemAttributes.FILESYSTEM_MAPPED) != 0)
            {
                RemoveAssociatedData();
            }

            // give parents chance to perform proper cleanup before deletion
            Unload();

            mParent.RemoveChild(this);

            if (Removed != null)
            {
                Removed(this, new WorkspaceItemEventArgs());
            }

            return true;
        }

        public virtual bool Rename(string newname)
        {
            // There is no check of newname here, so null, empty or duplicate names are accepted.
            if ((Attributes & IWorkspaceItemAttributes.CAN_RENAME) == 0)
            {
                throw new Exception("Attempt to rename an item that doesn't support renaming");
            }

            // Setting Name raises PropertyChanged before the Renamed event fires, and the item is
            // marked modified between the two.
            Name = newname;
            Modified = true;

            OnRenamed();

            return true;
        }

        /// <summary>
        /// The new item is not added to destination here; destination is only passed on to
        /// CopyAssociatedData. Null is returned if the instance cannot be created or the data copy
        /// reports failure.
        /// </summary>
        public virtual IWorkspaceItem Copy(IFolder destination, string new_name)
        {
            IWorkspaceItem dest_item = this.CreateInstance();
            if (dest_item == null) return null;
            dest_item.Name = new_name;
            if (!CopyAssociatedData(destination, dest_item)) return null;
            return dest_item;
        }

        public XmlElement Serialize(XmlDocument doc)
        {
            XmlElement elem = CreateXmlNode(doc);

            SaveState(elem);
            
            return elem;
        }


        public void Deserialize(XmlElement elem)
        {
            RestoreState(elem);
            // Modified is cleared after restoring, so a freshly loaded item reads as unchanged
            // whatever RestoreState assigned.
            Modified = false;
        }


        protected virtual XmlElement CreateXmlNode(XmlDocument doc)
        {
            return doc.CreateElement("Item");
        }


        protected virtual void SaveState(XmlElement elem)
        {
            // name is always stored, as it is needed:
            // 1. when we create a workspace item in the first place (but we don't know yet if it has any
            //    data associated and what it's type will be; it simply has a name).
            //
            // 2. when user renames an item in the GUI.
            
            elem.SetAttribute("Name", Name);

            // type is always stored
            elem.SetAttribute("Type", this.ItemType.Name);

            // only save paths for filemapped items
            if ((Attributes & IWorkspaceItemAttributes.FILESYSTEM_MAPPED) != 0)
            {
                string save_path = FullPath;

                IFolder p = Parent;

                // With no parent or no base directory, the absolute FullPath is stored as it is.
                if (p != null && !string.IsNullOrEmpty(p.BaseDirectory))
                    save_path = FileUtilities.GetRelativePath(save_path, p.BaseDirectory);

                elem.SetAttribute("Path", save_path);
            }
        }


        protected virtual void RestoreState(XmlElement elem)
        {
            Name = elem.GetAttribute("Name");

            // restore the path, but only for filemapped items
            if ((Attributes & IWorkspaceItemAttributes.FILESYSTEM_MAPPED) != 0)
            {
                string p = elem.GetAttribute("Path");

                // A missing Path attribute comes back from GetAttribute as an empty string and
                // leaves FullPath untouched.
                if (!string.IsNullOrEmpty(p))
                {
                    IFolder fld = Parent;

                    // Path.Combine joins a relative stored path to the base, e.g. base C:\ws and
                    // data\a.txt give C:\ws\data\a.txt; a rooted stored path is returned by
                    // Path.Combine unchanged.
                    if (fld != null && !string.IsNullOrEmpty(fld.BaseDirectory))
                        p = Path.Combine(fld.BaseDirectory, p);

                    FullPath = p;
                }
            }
        }


        public override string ToString()
        {
            return Name;
        }


        protected virtual bool CanRemove()
        {
            // notify parent of deletion so they can prepare for the deletion of this item (eg. identify the need for
            // prompting for saving)
            if (PreviewRemove != null)
            {
                // All handlers share one args object, so a handler that sets Cancel vetoes the
                // removal unless a later handler clears it.
                WorkspaceItemEventArgs e = new WorkspaceItemEventArgs();
                PreviewRemove(this, e);
                if (e.Cancel)
                    return false;
            }

            return true;
        }

        protected virtual void RemoveAssociatedData()
        {
        }
        
        protected virtual bool CopyAssociatedData(IFolder dest_folder, IWorkspaceItem dest_item)
        {
            // The base copy carries over only the attribute flags and the Modified state; Copy has
            // already set Name, and FullPath and Parent are not copied.
            dest_item.Attributes = this.Attributes;
            dest_item.Modified = this.Modified;
            return true;
        }

        protected virtual void OnRenamed()
        {
            if (Renamed != null)
            {
                Renamed(this, new WorkspaceItemEventArgs());
            }
        }

        /// <summary>
        /// This runs through the subscription made in the Parent setter whenever the current parent
        /// raises Renamed; the base version does nothing.
        /// </summary>
        protected virtual void OnParentRenamed(IWorkspaceItem item, WorkspaceItemEventArgs e)
        {
        }
        
        protected virtual IWorkspaceItem CreateInstance()
        {
            // Types without a public parameterless constructor are created with this item's
            // ItemType instead.
            Type t = this.GetType();
            // A type with a parameterless constructor is built with it, and the copy then keeps
            // whatever ItemType that constructor sets; otherwise the constructor taking this
            // item's ItemType is used.
            if (t.GetConstructor(Type.EmptyTypes) == null)
                return Activator.CreateInstance(t, mItemType) as IWorkspaceItem;
            return Activator.CreateInstance(t) as IWorkspaceItem;
        }
        
        private ItemType mItemType;
        private string mName;
        private IFolder mParent;
        private string mFullPath;
        /// <summary>
        /// New items start with only the CAN_REMOVE flag set.
        /// </summary>
        private IWorkspaceItemAttributes mAttributes = IWorkspaceItemAttributes.CAN_REMOVE;
        private bool mModified;
    }
}
