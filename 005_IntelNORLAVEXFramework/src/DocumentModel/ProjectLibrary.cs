namespace Intel.NORLAVEX.Framework.DocumentModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;

    using Intel.NORLAVEX.Framework.Library;
    using Intel.NORLAVEX.Common.Utilities;
    using Intel.NORLAVEX.Common.Models;

    public class ProjectLibrary : ILibrary, IEquatable<ILibrary>
    {
        /// <summary>
        /// Catalogs are flat observable lists so views update as project items change.
        /// </summary>
        private class SimpleCatalog : ObservableCollection<FileSource>, ILibraryCatalog
        {
            public string Name { get; set; }
        }

        private class WorkspaceLibraryItem : FileSource
        {
            public IWorkspaceItem WorkspaceItem { get; set; }
            public override string Name => WorkspaceItem.Name;
            /// <summary>
            /// Computed on each read, so renames and moves are reflected without rebuilding the
            /// catalog.
            /// </summary>
            public override string RelativePath => this.WorkspaceItem.GetRelativePath<IProject>(this.WorkspaceItem.FullPath);
            public override string FullPath => this.WorkspaceItem.FullPath;

            public WorkspaceLibraryItem(IWorkspaceItem item)
            {
                Library = "Project";
                this.WorkspaceItem = item;
            }
        }

        public string Name => "Project";

        public string Directory => _Project.BaseDirectory;
        private IProject _Project;

        public ObservableCollection<ILibraryCatalog> Catalogs => _Catalogs;
        private ObservableCollection<ILibraryCatalog> _Catalogs = new ObservableCollection<ILibraryCatalog>();

        // key: item type, value: item catalog where corresponding items are stored in
        private IDictionary<ItemType, string> _CatalogMap;

        // catalog map: item type and the corresponding Catalog this type of item should be placed in
        // for example: libraries, tests etc
        public ProjectLibrary(IProject project, IDictionary<ItemType, string> map)
        {
            _Project = project;
            _CatalogMap = map;
            // One catalog per map entry; two types mapped to the same name make two catalogs with
            // that name, and lookups only reach the first.
            foreach (var C in map)
            {
                _Catalogs.Add(new SimpleCatalog() { Name = C.Value });
            }

            // The constructor already walks the project and subscribes to folder changes.
            Refresh();
        }

        public ILibraryCatalog GetCatalog(string name) => _Catalogs.FirstOrDefault(x => x.Name == name);

        public void Refresh()
        {
            // Catalogs are emptied, not recreated, so bound views keep their collection
            // references.
            foreach (ILibraryCatalog catalog in _Catalogs)
            {
                (catalog as SimpleCatalog).Clear();
            }

            _Project.VisitSubtreeExt(OnNewItem);
        }

        public void Refresh(string catalog)
        {
            // The catalog argument is ignored; every catalog is rebuilt.
            Refresh();
        }

        protected VisitStatus OnNewItem(IWorkspaceItem item)
        {
            // the item is a folder, or project. listen for events to detect when an items is inserted of removed from this folder
            if (item.ItemType == PredefinedTypes.FOLDER || item is IProject)
            {
                var asFolder = item as IFolder;
                // Removing before adding keeps exactly one handler per folder when Refresh
                // revisits it.
                asFolder.Children.CollectionChanged -= OnFolderChanged;
                asFolder.Children.CollectionChanged += OnFolderChanged;
                
                return VisitStatus.CONTINUE;
            }

            string catalog_name = null;
            // Item types missing from the map, or mapped to an empty name, are left out of every
            // catalog.
            _CatalogMap.TryGetValue(item.ItemType, out catalog_name);
            if (string.IsNullOrEmpty(catalog_name))
            {
                return VisitStatus.SKIP; // if the item is not part of the library, it doesn't have children that should be part of the list
            }

            var catalog = _Catalogs.FirstOrDefault(c => c.Name == catalog_name) as SimpleCatalog;
            if (catalog == null)
            {
                // Catalogs are fixed at construction, so a name absent from them means the map
                // changed afterwards.
                throw new System.Exception("Error: catalog map was modified after being provided to ProjectLibrary");
            }

            // add the item to the catalog
            catalog.Add(new WorkspaceLibraryItem(item));
            // Library items are leaves here; their children are never catalogued.
            return VisitStatus.SKIP;
        }

        private VisitStatus OnDeleteItem(IWorkspaceItem item)
        {
            // the item is a folder, or project. stop listening for events to detect when an items is inserted of removed from this folder
            if (item.ItemType == PredefinedTypes.FOLDER || item is IProject)
            {
                var asFolder = item as IFolder;
                // Stops change notifications from folders that have left the project.
                asFolder.Children.CollectionChanged -= OnFolderChanged;

                return VisitStatus.CONTINUE;
            }

            string catalog_name = null;
            _CatalogMap.TryGetValue(item.ItemType, out catalog_name);
            if (string.IsNullOrEmpty(catalog_name))
            {
                return VisitStatus.SKIP; // if the item is not part of the library, it doesn't have children that should be part of the list
            }

            var catalog = _Catalogs.FirstOrDefault(c => c.Name == catalog_name) as SimpleCatalog;
            if (catalog == null)
            {
                // Unlike adding, removal tolerates a missing catalog silently.
                return VisitStatus.SKIP;
            }

            // remove the item to the catalog
            var existing = catalog.FirstOrDefault(x => (x as WorkspaceLibraryItem).WorkspaceItem == item);
            if (existing != null)
            {
                catalog.Remove(existing);
            }

            return VisitStatus.SKIP;
        }

        /// <summary>
        /// Called when an item is inserted in or removed from a folder within this library's project.
        /// </summary>
        /// <param name="sender">The folder of which children were added or removed</param>
        /// <param name="e">The change</param>
        private void OnFolderChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                if (e.NewItems == null)
                    return;

                // Each added item's subtree is walked, so a pasted folder brings all its
                // catalogued contents and subscriptions.
                foreach (var new_item in e.NewItems)
                {
                    // for items that were added, call OnNewItem
                    var item = new_item as IWorkspaceItem;
                    if (item != null)
                    {
                        item.VisitSubtreeExt(OnNewItem);
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                if (e.OldItems == null)
                    return;

                foreach (var old_item in e.OldItems)
                {
                    // for old items, call OnDeleteItem
                    var item = old_item as IWorkspaceItem;
                    if (item != null)
                    {
                        item.VisitSubtreeExt(OnDeleteItem);
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Replace)
            {
                // for old items, call OnDeleteItem
                if (e.OldItems != null)
                {
                    // Replace is handled as removal of old items followed by addition of new ones.
                    foreach (var old_item in e.OldItems)
                    {
                        (old_item as IWorkspaceItem).VisitSubtreeExt(OnDeleteItem);
                    }
                }

                // for new items, call OnNewItem
                if (e.NewItems != null)
                {
                    foreach (var new_item in e.NewItems)
                    {
                        (new_item as IWorkspaceItem).VisitSubtreeExt(OnNewItem);
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Reset carries no item lists, so the entire project is rescanned.
                Refresh();
            }
        }

        /// <summary>
        /// Two libraries are equal when name and directory match; other must not be null.
        /// </summary>
        public bool Equals(ILibrary other) => (Directory == other.Directory && Name == other.Name);
    }
}
