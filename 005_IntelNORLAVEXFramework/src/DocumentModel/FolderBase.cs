/*
 * FolderBase is an item that owns child items in an observable Children collection whose change
 * handler keeps each child's Parent pointing here and marks the folder Modified. Remove deletes
 * children first and then the folder, and Copy copies the folder and then each child into the
 * copy. SaveState and RestoreState write and read children under an "Items" element, using
 * IWorkspaceItemFactory to rebuild each child from its type. Children with the PERSISTENCY_PARENT
 * attribute are left out of both copying and saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Intel.NORLAVEX.Common.Utilities;
using System.Xml;

namespace Intel.NORLAVEX.Framework.DocumentModel
{
    public class FolderBase : WorkspaceItem, IFolder
    {
        /// <summary>
        /// The directory children are placed in: here the folder's own FullPath. Project overrides
        /// it with the directory containing its file.
        /// </summary>
        public virtual string BaseDirectory
        {
            get
            {
                return this.FullPath;
            }
        }

        /// <summary>
        /// Created by FolderInit together with its change handler; assigning a new collection
        /// elsewhere would not carry that handler.
        /// </summary>
        public ObservableCollection<IWorkspaceItem> Children { get; protected set; }

        public FolderBase()
            : this(PredefinedTypes.FOLDER_BASE)
        {

        }

        /// <summary>
        /// FolderInit runs in the base constructor, so Children exists before the bodies of
        /// Folder's and Project's constructors run.
        /// </summary>
        protected FolderBase(ItemType type) : base(type)
        {
            FolderInit();
        }
        
        public virtual void AddChild(IWorkspaceItem item)
        {
            this.Children.Add(item);
        }
        
        public virtual void RemoveChild(IWorkspaceItem item)
        {
            this.Children.Remove(item);
        }
        
        /// <summary>
        /// Unload is called on each item VisitSubtree reaches. Parent is cleared by hand because
        /// Clear raises a Reset event whose OldItems is null, so the handler cannot reset parents;
        /// it still sets Modified.
        /// </summary>
        public virtual void Clear()
        {
            foreach (var obj in this.Children)
            {
                obj.VisitSubtree(delegate(IWorkspaceItem item)
                {
                    item.Unload();
                });
                if (obj.Parent == this)
                {
                    obj.Parent = null;
                }
            }
            this.Children.Clear();
        }

        public virtual IWorkspaceItem GetChild(string name)
        {
            // Exact, case-sensitive match on Name; returns the first match, or null when none
            // exists.
            return this.Children.FirstOrDefault(x => x.Name == name);
        }

        public virtual void Create(string path)
        {
            
        }
  
        public override bool Remove(bool force=false)
        {
            // Without force, CanRemove decides; children are then removed with force, so their own
            // permissions cannot block the folder.
            if (!force && !CanRemove())
            {
                return false;
            }

            // Each pass removes Children[0]; if the child already left the collection, Remove is a
            // no-op, so the loop still ends.
            while (this.Children.Count > 0)
            {
                IWorkspaceItem child = this.Children[0];
                child.Remove(true);
                this.Children.Remove(child);
            }

            return base.Remove(true);
        }

        public override IWorkspaceItem Copy(IFolder destination, string new_name)
        {
            // A base copy that is not an IFolder yields null; any child whose copy fails also
            // makes the whole call return null.
            IFolder copied = base.Copy(destination, new_name) as IFolder;
            if (copied == null)
            {
                return null;
            }

            foreach (var item in this.Children)
            {
                if (item.HasAttribute(IWorkspaceItemAttributes.PERSISTENCY_PARENT))
                {
                    continue;
                }
                var copied_item = item.Copy(copied, item.Name);
                if (copied_item == null)
                {
                    return null;
                }
                copied.AddChild(copied_item);
            }

            return copied;
        }

        //
        //  Helpers
        //

        protected void FolderInit()
        {
            this.Children = new ObservableCollection<IWorkspaceItem>();
            this.Children.CollectionChanged += OnCollectionChanged;
        }

        void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // A Move only reorders items, so parents and Modified stay unchanged.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Move)
            {
                 return;
            }
            if (e.OldItems != null)
            {
                foreach (object obj in e.OldItems)
                {
                    IWorkspaceItem item = obj as IWorkspaceItem;
                    // Parent is cleared only when it still points here, so an item already added
                    // to another folder keeps its new parent.
                    if (item.Parent == this)
                    {
                        item.Parent = null;
                    }
                }
            }
            if (e.NewItems != null)
            {
                foreach (object obj in e.NewItems)
                {
                    IWorkspaceItem item = obj as IWorkspaceItem;
                    if (item != null)
                    {
                        item.Parent = this;
                    }
                }
            }
            // Every non-Move change, including the Reset raised by Clear, marks the folder
            // Modified.
            Modified = true;
        }

        protected override XmlElement CreateXmlNode(XmlDocument doc)
        {
            return doc.CreateElement("Folder");
        }
        
        protected override void SaveState(XmlElement elem)
        {
            base.SaveState(elem);


            var doc = elem.OwnerDocument;
            var items_elem = doc.CreateElement("Items");

            foreach (var item in Children)
            {
                if (item.HasAttribute(IWorkspaceItemAttributes.PERSISTENCY_PARENT))
                {
                    continue;
                }

                // Types with no factory class are skipped because RestoreState could not recreate
                // them.
                if (!IWorkspaceItemFactory.Exists(item.ItemType))
                {
                    continue;
                }
                var item_elem = item.Serialize(doc);
                if (item_elem != null)
                {
                    items_elem.AppendChild(item_elem);
                }   
            }
            // The Items element is written even when no child was saved.
            elem.AppendChild(items_elem);
        }

        /// <summary>
        /// Every element under Items needs a Type attribute naming a known ItemType that has a
        /// factory class; otherwise this throws partway, keeping the children already added. Text
        /// and comment nodes are ignored, and a missing Items element adds nothing.
        /// </summary>
        protected override void RestoreState(XmlElement elem)
        {
            base.RestoreState(elem);

            var items_elem = elem.GetChildElement("Items");
            if (items_elem == null)
            {
                return;
            }
            for (int i = 0; i < items_elem.ChildNodes.Count; i++)
            {
                var item = items_elem.ChildNodes[i];
                if (item.NodeType == XmlNodeType.Element)
                {
                    XmlElement child = item as XmlElement;
                    if (!child.HasAttribute("Type"))
                    {
                        throw new Exception("Unkown element type: " + child.LocalName);
                    }
                    
                    ItemType type = ItemType.Get(child.GetAttribute("Type"));
                    if (type == null)
                    {
                        throw new Exception("Unknown item type: " + child.GetAttribute("Type"));
                    }
                    else
                    {
                        var wiwitem = IWorkspaceItemFactory.CreateItem(type);
                        if (wiwitem == null)
                        {
                            throw new Exception("Failed to create an item of type " + type.Name);
                        }
                        else
                        {
                            // Added before Deserialize, so the child's Parent is already set while
                            // it restores its own state.
                            this.Children.Add(wiwitem);
                            wiwitem.Deserialize(child);
                        }
                    }
                }
            }
        }
    }
}
