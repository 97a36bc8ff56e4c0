/*
 * Contract for a host of page elements that can be added, removed or shown, and that raises
 * collection-change notifications; WorkspaceEditors places editors through it.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;

namespace Intel.NORLAVEX.Framework
{
    public interface IPageContainer : INotifyCollectionChanged
    {
        IEnumerable<FrameworkElement> Pages { get; }
        void AddPage(FrameworkElement page);
        void RemovePage(FrameworkElement page);
        void ShowPage(FrameworkElement view);
    }
}
