/*
 * Contract for mapping workspace items to editor elements hosted in a page container. Editor
 * factories are registered per item type, and OpenEditor shows or creates an item's primary
 * editor. AttachEditor and DetachEditor link or unlink other views, and lookups go from item to
 * editors or from editor to item.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Intel.NORLAVEX.Framework.DocumentModel;

namespace Intel.NORLAVEX.Framework
{
    public interface IWorkspaceEditors
    {
        IPageContainer PageContainer { get; set; }
        void Register(ItemType type, Func<IWorkspaceItem, FrameworkElement> factory);

        FrameworkElement OpenEditor(IWorkspaceItem item);

        void CloseEditors(IWorkspaceItem items);

        FrameworkElement GetEditor(IWorkspaceItem item);
      
        IEnumerable<FrameworkElement> GetEditors(IWorkspaceItem item);

        IWorkspaceItem GetItem(FrameworkElement editor);

        void AttachEditor(IWorkspaceItem item, FrameworkElement view);

        void DetachEditor(FrameworkElement view);
    }
}
