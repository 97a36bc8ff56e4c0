/*
 * Supplies two shell containers: a toolbar host that keeps its toolbars in an observable list, and
 * a tab control that hosts each page as the content of its own TabItem. The page container watches
 * its own Items collection. It binds each new tab's header to the page's PageTitle property and
 * re-raises adds and removes as CollectionChanged events that carry the page contents rather than
 * the tabs. A page leaves either through RemovePage or through its tab's close button, which first
 * asks IClosableElement pages. Save All runs each savable page's save command and gathers any
 * failures into one message box.
 */
using Intel.NORLAVEX.Framework;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Markup;

namespace Intel.NORLAVEX
{
    #region MainToolBar

    public partial class MainToolBar : UserControl, IToolBarContainer
    {
        public System.Collections.ObjectModel.ObservableCollection<ToolBar> Items { get { return _Items; } }

        private Common.Utilities.AttachedProperty<int> _PriorityProperty = new Common.Utilities.AttachedProperty<int>();
        private ObservableCollection<ToolBar> _Items = new ObservableCollection<ToolBar>();

        public MainToolBar()
        {
            InitializeComponent();
        }

        public void AddToolBar(ToolBar toolbar, int priority = 0)
        {
            _Items.Add(toolbar);
        }

        public void RemoveToolBar(ToolBar toolbar)
        {
            _Items.Remove(toolbar);
        }
    }
    #endregion

    [Export(typeof(Framework.IPageContainer))]
    public partial class PageContainer : TabControl, IPageContainer, System.Collections.Specialized.INotifyCollectionChanged
    {
        public event System.Collections.Specialized.NotifyCollectionChangedEventHandler CollectionChanged;

        public System.Windows.Input.ICommand SaveAllCommand { get; protected set; }
        /// <summary>
        /// Builds a new list on each read from the tabs' contents, skipping items that are not
        /// TabItems or whose content is not a FrameworkElement, so callers get a snapshot that
        /// later tab changes do not affect.
        /// </summary>
        public IEnumerable<FrameworkElement> Pages
        {
            get
            {
                var pages = new List<FrameworkElement>();
                foreach (var page in Items)
                {
                    var tab = page as TabItem;
                    if (tab != null)
                    {
                        var item = tab.Content as FrameworkElement;
                        if (item != null)
                        {
                            pages.Add(item);
                        }
                    }
                }

                return pages;
            }
        }

        public PageContainer()
        {
            // Save All is always enabled; because saves are not checked for dirtiness, every
            // savable page is asked to save.
            SaveAllCommand = new DelegateCommand(OnSaveAll, () => { return true; });

            // The Items handler is attached after InitializeComponent, so no CollectionChanged is
            // raised for tabs that exist before this point.
            InitializeComponent();

            ((System.Collections.Specialized.INotifyCollectionChanged)Items).CollectionChanged += OnPageContainerChanged;
        }

        public void AddPage(FrameworkElement view)
        {
            // The header is not set here; OnPageAdded binds it when Items reports the add.
            var tab = new TabItem() { Content = view };

            Items.Add(tab);

            SelectedIndex = Items.Count - 1;

            // UpdateLayout builds the new tab's content before the focus move, so MoveFocus can
            // find focusable elements inside the page.
            UpdateLayout();
            // Focus the page
            view.Dispatcher.Invoke(() =>
            {
                // Moves keyboard focus to the first focusable element within the page.
                view.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.First));
            });

        }

        public void RemovePage(FrameworkElement view)
        {
            // Tabs are matched by the reference of their content. The loop returns right after the
            // first removal, so Items is not used again after it changes. A view that is not
            // hosted leaves Items unchanged.
            foreach (var item in Items)
            {
                var tab = item as TabItem;
                if (tab != null)
                {
                    if (tab.Content == view)
                    {
                        Items.Remove(tab);
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Selects the tab that holds the view; a view that is not hosted leaves the selection
        /// unchanged.
        /// </summary>
        public void ShowPage(FrameworkElement view)
        {
            foreach (var item in Items)
            {
                var tab = item as TabItem;
                if (tab != null)
                {
                    if (tab.Content == view)
                    {
                        SelectedItem = tab;
                        return;
                    }
                }
            }
        }

        #region Tabs
        private void OnPageContainerChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove are handled, so Replace, Move and Reset (for example
            // Items.Clear) bind no headers and raise no CollectionChanged.
            if ((e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add) || (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove))
            {
                var items = e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add ? e.NewItems : e.OldItems;
                foreach (var item in items)
                {
                    TabItem tab = item as TabItem;
                    if (tab != null)
                    {
                        if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
                            OnPageAdded(tab);
                        else
                            OnPageRemoved(tab);
                    }
                }
            }

            // This second pass turns the tabs into their contents, so subscribers see the views
            // passed to AddPage; for example, AddPage(view) raises Add with a one-item list
            // holding view.
            if ((e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add) || (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove))
            {
                List<object> contents = new List<object>();
                var items = e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add ? e.NewItems : e.OldItems;
                if (items != null)
                {
                    foreach (var item in items)
                    {
                        TabItem tab = item as TabItem;
                        if (tab != null)
                        {
                            contents.Add(tab.Content);
                        }
                    }
                }

                OnCollectionChanged(e.Action, contents);
            }
        }
        private void OnPageAdded(TabItem tab)
        {
            // The header follows the page's PageTitle attached property, so a page renames its tab
            // by setting that property on itself.
            tab.SetBinding(TabItem.HeaderProperty, new Binding()
            {
                Source = tab.Content,
                Path = new PropertyPath(Framework.IPageContainerProperties.PageTitleProperty)
            });
        }
        private void OnPageRemoved(TabItem tab)
        {
        }

        /// <summary>
        /// The close button of a tab removes its page, unless the page refuses to close.
        /// </summary>
        private void OnClosePage(object sender, RoutedEventArgs e)
        {
            // The sender sits somewhere inside the tab, so the owning TabItem is found by walking
            // up the visual ancestors.
            var tab = Common.Utilities.WPFUtils.FindAncestor<TabItem>(sender as DependencyObject);
            var page = tab.Content as FrameworkElement;

            var closable = page as Common.Interfaces.IClosableElement;
            // Pages that do not implement IClosableElement close without being asked.
            if (closable != null && !closable.CanClose())
                return;

            // Removing the tab raises Remove through OnPageContainerChanged, so subscribers learn
            // the page has gone.
            RemovePage(page);
        }
        #endregion

        // Note: Really should not have this here, but putting it in elsewhere required accessing
        // encapsulated elements and adds more complexity.
        //
        // Possible alternative is to add commands to IPageContainer that we can implement
        private void OnSaveAll()
        {
            // An exception from one page does not stop the remaining saves; failures are shown to
            // the user once all pages have been tried.
            var errors = new List<string>();
            try
            {
                // Tabs are saved in display order, and content that is not an ISavableElement is
                // skipped.
                foreach (var item in Items)
                {
                    var tab = item as TabItem;
                    if (tab != null)
                    {
                        var savable = tab.Content as Common.Interfaces.ISavableElement;
                        if (savable != null)
                        {
                            try
                            {
                                // Not command based, so we can't check if not dirty.
                                savable.SaveCommand.Execute(null);
                            }
                            catch (System.Exception ex)
                            {
                                // Only the exception's message is kept for the summary shown to
                                // the user.
                                errors.Add(ex.Message);
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The outer catch covers failures outside a single save, such as the enumeration
                // itself failing; any pages after that point are not saved.
                errors.Add(ex.Message);
            }
            if (errors.Count > 0)
            {
                // Messages are joined one per line; for example, two failed pages produce a
                // two-line error box.
                MessageBox.Show(string.Join(Environment.NewLine, errors), "Save All", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedAction action, System.Collections.IList items)
        {
            // This builds the args with the list constructor, which accepts Add and Remove; only
            // those two actions reach this point.
            var evt = new System.Collections.Specialized.NotifyCollectionChangedEventArgs(action, items);
            if (CollectionChanged != null)
            {
                CollectionChanged(this, evt);
            }
        }

    }
}
