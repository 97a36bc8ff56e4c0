/*
 * Code-behind for a workspace tree view that MEF creates. The importing constructor builds the
 * menu builder, loads the XAML, and then wraps the workspace in a TreeViewModel that becomes the
 * DataContext. The Editors import is forwarded into that view model, so it can only be set after
 * the constructor has run. Double-clicking or pressing Return on a selected tree item opens it
 * through the view model. Selection changes update the view model's active item.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel.Composition;
using Intel.NORLAVEX.Framework.ViewModel;
using Intel.NORLAVEX.Common.Utilities;

namespace Intel.NORLAVEX.Framework.View
{
    [Export(typeof(WorkspaceView))]
    public partial class WorkspaceView
    {
        private TreeViewModel mViewModel;

        [Import]
        public IWorkspaceEditors Editors
        {
            get
            {
                return mViewModel.Editors;
            }
            set
            {
                mViewModel.Editors = value;
            }
        }

        /// <summary>
        /// Other parts receive this builder when they import IWorkspaceMenu.
        /// </summary>
        [Export(typeof(IWorkspaceMenu))]
        public WorkspaceMenu MenuBuilder
        {
            get;
            protected set;
        }

        [ImportingConstructor]
        public WorkspaceView(DocumentModel.IWorkspace workspace)
        {
            MenuBuilder = new WorkspaceMenu();
            InitializeComponent();

            mViewModel = new TreeViewModel(workspace);
            DataContext = mViewModel;
        }

        void OnItemDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is TreeViewItem))
            {
                return;
            }

            // The event is marked handled before the selection check. This stops the double-click
            // from bubbling to ancestor tree items, which would otherwise try to open themselves
            // too.
            e.Handled = true;

            if (!(sender as TreeViewItem).IsSelected)
            {
                return;
            }

            // If the data context is not a TreeViewModelItem, null is passed to OpenItem as is.
            TreeViewModelItem item = (sender as TreeViewItem).DataContext as TreeViewModelItem;
            mViewModel.OpenItem(item);
        }

        void OnKeyPress(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
            {
                return;
            }

            if (!(sender is TreeViewItem))
            {
                return;
            }

            e.Handled = true;

            if (!(sender as TreeViewItem).IsSelected)
            {
                return;
            }

            TreeViewModelItem item = (sender as TreeViewItem).DataContext as TreeViewModelItem;
            mViewModel.OpenItem(item);
        }

        void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            TreeViewModelItem item = SelectedItem as TreeViewModelItem;

            if (item == null)
            {
                return;
            }

            DocumentModel.IWorkspaceItem modelItem = item.ModelItem;
            var menu = WorkspaceContextMenu;

            // The menu is rebuilt each time it opens, for a one-element array that holds only the
            // selected item's model.
            MenuBuilder.BuildMenu(menu, new DocumentModel.IWorkspaceItem[] { modelItem });
        }

        void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            mViewModel.ActiveItem = SelectedItem as TreeViewModelItem;
        }

        void OnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is TreeViewItem))
            {
                return;
            }

            if (e.OriginalSource == null)
            {
                return;
            }

            // The click may land on a child element such as the header text, so this walks up to
            // the TreeViewItem that contains it.
            TreeViewItem item = WPFUtils.FindAncestor<TreeViewItem>(e.OriginalSource as DependencyObject);
            if (item == null)
            {
                return;
            }

            if (!item.IsSelected)
            {
                // In WPF, focusing a TreeViewItem selects it, so SelectedItem points at the
                // clicked item before the context menu opens. The event is left unhandled, so
                // normal right-click processing continues.
                item.Focus();
            }
        }
    }
}
