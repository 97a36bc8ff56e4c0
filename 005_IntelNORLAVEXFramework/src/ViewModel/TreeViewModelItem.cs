/*
 * Mirrors a tree of workspace items as view-model nodes, each holding its model item and its
 * parent. A folder node builds one child node per model child, then keeps Children in step by
 * handling the change notifications of the folder's collection. Subtrees dropped from Children are
 * detached first, so their folders no longer call back into them.
 */
namespace Intel.NORLAVEX.Framework.ViewModel
{
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;

    using Intel.NORLAVEX.Framework.DocumentModel;

    /// <summary>
    /// Node of the workspace tree over one workspace item. For a folder, Children follows the
    /// folder's Children as they change.
    /// </summary>
    public class TreeViewModelItem
    {
        IFolder mFolder;

        public IWorkspaceItem ModelItem { get; private set; }

        public TreeViewModelItem Parent { get; private set; }

        public ObservableCollection<TreeViewModelItem> Children { get; private set; }

        public TreeViewModelItem(IWorkspaceItem model, TreeViewModelItem parent)
        {
            ModelItem = model;
            Parent = parent;
            Children = new ObservableCollection<TreeViewModelItem>();

            mFolder = model as IFolder;
            if (mFolder != null)
            {
                // Children are built before subscribing, so the handler only sees changes made
                // after this snapshot.
                Reload();
                mFolder.Children.CollectionChanged += OnModelChildrenChanged;
            }
        }

        /// <summary>
        /// Stops following the model, for this node and all below it.
        /// </summary>
        public void Detach()
        {
            if (mFolder != null)
            {
                mFolder.Children.CollectionChanged -= OnModelChildrenChanged;
            }

            foreach (var child in Children)
            {
                child.Detach();
            }
        }

        void Reload()
        {
            foreach (var child in Children)
            {
                child.Detach();
            }

            Children.Clear();

            foreach (var item in mFolder.Children)
            {
                Children.Add(new TreeViewModelItem(item, this));
            }
        }

        void OnModelChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Each new item is inserted at its own index, so a block added at 2 fills 2,
                    // 3, ... in model order.
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        Children.Insert(e.NewStartingIndex + i, new TreeViewModelItem((IWorkspaceItem)e.NewItems[i], this));
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        // Every removal shifts the later nodes down, so a block of two removed at
                        // 3 is taken by removing index 3 twice. Each node is detached before it is
                        // removed.
                        Children[e.OldStartingIndex].Detach();
                        Children.RemoveAt(e.OldStartingIndex);
                    }
                    break;

                case NotifyCollectionChangedAction.Replace:
                    // Only the first new item is taken; the old node at that index is detached
                    // before it is overwritten.
                    Children[e.NewStartingIndex].Detach();
                    Children[e.NewStartingIndex] = new TreeViewModelItem((IWorkspaceItem)e.NewItems[0], this);
                    break;

                case NotifyCollectionChangedAction.Move:
                    Children.Move(e.OldStartingIndex, e.NewStartingIndex);
                    break;

                default:
                    // Reset and any other action rebuild all children from the folder's current
                    // contents.
                    Reload();
                    break;
            }
        }
    }
}
