/*
 * Tracks which editor elements in the page container belong to which workspace items, creates
 * editors from per-type factories, and keeps items and editors in step. Each editor is recorded
 * with its item and a primary flag, and only primary editors, made by OpenEditor, are found by
 * GetEditor and reused. Attaching hooks the item's rename and unload and the editor's unload,
 * path-change and save events. Renames push the new path into the primary editor, unloading an
 * item closes all its editors, and saves notify the owning workspace. An editor that leaves its
 * window or switches to another path is detached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;

using Intel.NORLAVEX.Framework.DocumentModel;

namespace Intel.NORLAVEX.Framework
{
    public delegate void DocumentSavedHandler(object sender);

    /// <summary>
    /// Editor contract the manager looks for: DocumentPath is kept in step with the item's
    /// FullPath, and DocumentSaved reports saves to the owning workspace.
    /// </summary>
    public interface IEditor : Common.Interfaces.ISavableElement, Common.Interfaces.IClosableElement, System.ComponentModel.INotifyPropertyChanged
    {
        event DocumentSavedHandler DocumentSaved;
        
        string DocumentPath { get; set; }
    }

    [Export(typeof(IWorkspaceEditors))]
    class WorkspaceEditors : IWorkspaceEditors
    {

        /// <summary>
        /// One item type may have several factories; CreateEditor uses only the first registered
        /// one.
        /// </summary>
        private class FactoryList : List<Func<IWorkspaceItem, FrameworkElement>> { }
        private class Registry : Dictionary<ItemType, FactoryList> { }

        /// <summary>
        /// Imported via MEF; it must be set before opening, closing or looking up editors, since
        /// these go through Pages, AddPage, ShowPage or RemovePage.
        /// </summary>
        [Import]
        public IPageContainer PageContainer { get; set; }

        private Registry _registry = new Registry();

        public void Register(ItemType type, Func<IWorkspaceItem, FrameworkElement> factory)
        {
            // Factories are appended, so registering twice for a type keeps both and the earliest
            // still wins.
            if (!this._registry.ContainsKey(type))
            {
                this._registry.Add(type, new FactoryList());
            }
            this._registry[type].Add(factory);
        }

        public FrameworkElement OpenEditor(IWorkspaceItem item)
        {
            // Only a primary editor counts here; a view attached via AttachEditor is never reused,
            // so a new primary editor is created beside it.
            var editor = GetEditor(item);
            if (editor != null)
            {
                this.PageContainer.ShowPage(editor);
            }
            else
            {
                editor = CreateEditor(item);
                // With no factory, or a factory returning null, nothing is added to the page
                // container and null is returned.
                if (editor == null)
                    return null;
                this.PageContainer.AddPage(editor);
            }

            return editor;
        }

        public void CloseEditors(IWorkspaceItem item)
        {
            // GetEditors returns a fresh list, so removing pages inside the loop does not change
            // the collection being enumerated; primary and attached editors are closed alike.
            var editors = GetEditors(item);
            if (editors != null)
            {
                foreach (var editor in editors)
                    this.PageContainer.RemovePage(editor);
            }
        }

        public FrameworkElement GetEditor(IWorkspaceItem item)
        {
            // Only pages currently in the container are searched; an editor that is mapped but not
            // hosted is not returned.
            return this.PageContainer.Pages.FirstOrDefault((x) => {
                WorkspaceItemInfo info;
                return (this.mWorkspaceItemProperty.TryGetValue(x, out info) && info.IsPrimary && info.Item == item);
            });
        }

        public IEnumerable<FrameworkElement> GetEditors(IWorkspaceItem item)
        {
            var result = new List<FrameworkElement>();

            foreach (var it in this.PageContainer.Pages)
            {
                WorkspaceItemInfo info;
                // Items are compared by reference, and every editor of the item is included,
                // whether primary or attached.
                if (this.mWorkspaceItemProperty.TryGetValue(it, out info) && info.Item == item)
                {
                    result.Add(it);
                }
            }

            return result;
        }

        public IWorkspaceItem GetItem(FrameworkElement editor)
        {
            WorkspaceItemInfo info;
            // Null for an element that was never attached or has since been detached.
            if (this.mWorkspaceItemProperty.TryGetValue(editor, out info))
            {
                return info.Item;
            }

            return null;
        }

        protected FrameworkElement CreateEditor(IWorkspaceItem item)
        {
            FactoryList flst = null;
            // Looked up by the item's ItemType; an unregistered type gets no editor.
            if (!this._registry.TryGetValue(item.ItemType, out flst))
            {
                return null;
            }

            if (flst.Count == 0)
                return null;

            var it = flst[0];
            var editor = it(item);
            if (editor == null)
                return null;

            // Recorded as primary, which lets GetEditor find and reuse this editor later.
            DoAttachEditor(item, editor, true);

            return editor;
        }

        #region IWorkspaceEditors interface
        public void AttachEditor(IWorkspaceItem item, FrameworkElement editor)
        {
            // Recorded as non-primary: such a view closes with its item and reports saves, but
            // GetEditor never returns it and it gets no rename updates.
            DoAttachEditor(item, editor, false);
        }


        /// <summary>
        /// Assigning by indexer overwrites any earlier entry, so an editor always maps to its most
        /// recent item.
        /// </summary>
        private void DoAttachEditor(IWorkspaceItem item, FrameworkElement editor, bool is_primary)
        {
            // record the attached editor with its related item and whether primary
            mWorkspaceItemProperty[editor] = new WorkspaceItemInfo() { Item = item, IsPrimary = is_primary };

            // add itemrenamed/itemclosed event handlers
            item.Renamed -= OnItemRenamed;
            // Removing before adding keeps one subscription per handler, however many editors
            // attach to the same item or however often one is reattached.
            item.Renamed += OnItemRenamed;
            item.Unloaded -= OnItemClosed;
            item.Unloaded += OnItemClosed;

            // add unload event handler
            editor.Unloaded -= OnEditorUnloaded;
            // Unloaded can also fire while the element is still hosted; OnEditorUnloaded filters
            // those cases.
            editor.Unloaded += OnEditorUnloaded;

            // if editor implements IEditor, add propertychanged and documentsaved event handlers
            var ed = editor as IEditor;
            // Same remove-then-add pattern keeps one PropertyChanged and one DocumentSaved
            // subscription per editor.
            if (ed != null)
            {
                ed.PropertyChanged -= OnEditorPropertyChanged;
                ed.PropertyChanged += OnEditorPropertyChanged;

                ed.DocumentSaved -= OnEditorDocumentSaved;
                ed.DocumentSaved += OnEditorDocumentSaved;
            }

            // The owning project, when one is found, is passed with its ColorTag property name to
            // set the page's color tag.
            var proj = item.Owner<IProject>(true);
            if (proj != null)
            {
                // Use project color tag if available
                IPageContainerProperties.SetPageColorTag(editor, proj, nameof(IProject.ColorTag));
            }
        }

        public void DetachEditor(FrameworkElement view)
        {
            // For a view that was never attached, only its editor-side handlers are removed below.
            var item = GetItem(view);
            if (item != null)
            {
                // Remove editor from the item map
                this.mWorkspaceItemProperty.Remove(view);

                // Unhook the item only when no other editor is still attached to it.
                if (!this.mWorkspaceItemProperty.Values.Any((x) => x.Item == item))
                {
                    item.Renamed -= OnItemRenamed;
                    item.Unloaded -= OnItemClosed;
                }

                // Cleared only for mapped views, mirroring where the tag is set.
                IPageContainerProperties.ClearPageColorTag(view);
            }

            // remove unload event handler
            view.Unloaded -= OnEditorUnloaded;

            // if editor implemented IEditor, remove the documentsaved handler
            var ed = view as IEditor;
            if (ed != null)
            {
                ed.PropertyChanged -= OnEditorPropertyChanged;
                ed.DocumentSaved -= OnEditorDocumentSaved;
            }
        }

        private void OnEditorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var ed = sender as IEditor;
            var fe = sender as FrameworkElement;

            // This handler runs only while the editor is mapped, because DetachEditor removes it,
            // so the dictionary lookup finds an entry.
            if (e.PropertyName == "DocumentPath")
            {
                var info = mWorkspaceItemProperty[fe];
                var item = info.Item;
                // An editor switched to another path no longer shows its item and is detached;
                // e.g. item a.xml with editor moved to b.xml. OnItemRenamed sets the path to the
                // item's FullPath first, so a rename never triggers this.
                if (item.FullPath != ed.DocumentPath)
                {
                    DetachEditor(fe);
                }
            }
        }
        #endregion

        #region Events

        private void OnItemRenamed(IWorkspaceItem item, WorkspaceItemEventArgs e)
        {
            // Only the primary editor's path is updated; attached views keep their old path.
            var editor = GetEditor(item);
            if (editor == null)
                return;

            var ed = editor as IEditor;
            if (ed == null)
                return;

            ed.DocumentPath = item.FullPath;
        }

        private void OnEditorUnloaded(object sender, RoutedEventArgs e)
        {
            var v = sender as FrameworkElement;
            if (v == null)
                return;

            // Unloaded can fire while the element is still inside a window; that case is ignored,
            // and only an element no longer in any window is detached.
            var wnd = Window.GetWindow(v);
            if (wnd != null)
                return;

            DetachEditor(v);
        }

        private void OnEditorDocumentSaved(object sender)
        {
            var v = sender as FrameworkElement;
            if (v == null)
                return;

            var item = GetItem(v);
            if (item == null)
                return;

            // A save in any mapped editor, primary or attached, is reported for its item to the
            // owning workspace when one is found.
            var ws = item.Owner<IWorkspace>(false);
            if (ws != null)
            {
                ws.NotifyItemModified(item);
            }
         }

        private void OnItemClosed(IWorkspaceItem item, WorkspaceItemEventArgs e)
        {
             // Closes every editor of the item, primary or attached.
             CloseEditors(item);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Map value: the item an editor shows, and whether OpenEditor created the editor (primary)
        /// or a caller attached it.
        /// </summary>
        private struct WorkspaceItemInfo
        {
            public IWorkspaceItem Item;
            public bool IsPrimary;
        }
        /// <summary>
        /// Keyed by editor element; an item may have many editors, but each editor maps to one
        /// item.
        /// </summary>
        private Dictionary<FrameworkElement, WorkspaceItemInfo> mWorkspaceItemProperty = new Dictionary<FrameworkElement, WorkspaceItemInfo>();

        #endregion
    }
}
