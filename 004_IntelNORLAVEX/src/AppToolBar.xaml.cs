/*
 * A WPF toolbar whose drop-down toggle button opens its context menu after filling it, on every
 * click, through the injected workspace menu, scoped to the project that owns the active workspace
 * item. Shell and Workspace raise PropertyChanged so bindings can follow them, while WorkspaceMenu
 * raises nothing. Workspace and WorkspaceMenu must be set before the button is clicked, because
 * the click handler uses both.
 */
using Intel.NORLAVEX.Framework;
using Intel.NORLAVEX.Framework.DocumentModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Intel.NORLAVEX
{
    public partial class AppToolBar : ToolBar, INotifyPropertyChanged
    {
        public AppToolBar()
        {
            InitializeComponent();
        }

        private void OnDropDownButtonClick(object sender, RoutedEventArgs e)
        {
            // The clicked toggle button is the anchor, so the menu opens directly below it.
            var menu = (sender as ToggleButton).ContextMenu;
            menu.PlacementTarget = sender as ToggleButton;
            menu.Placement = PlacementMode.Bottom;

            // The list stays empty when there is no active item or it has no owning IProject;
            // otherwise that project is the only parent.
            List<IWorkspaceItem> parents = new List<IWorkspaceItem>();
            if (Workspace.ActiveItem != null)
            {
                var project = Workspace.ActiveItem.Owner<IProject>(true);
                if (project != null)
                {
                    parents.Add(project as IWorkspaceItem);
                }
            }
            
            // The two regions are combined as flags, so the menu gets both the add entries and the
            // common actions.
            WorkspaceMenu.BuildSubMenu(menu, WorkspaceMenuRegions.ADD | WorkspaceMenuRegions.COMMON_ACTIONS, parents);

            (sender as ToggleButton).ContextMenu.IsOpen = true;
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // With no subscribers the event is null and nothing is raised.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        #region Properties

        IShell _Shell;
        public IShell Shell
        {
            get
            {
                return this._Shell;
            }

            set
            {
                this._Shell = value;
                this.OnPropertyChanged("Shell");
            }
        }

        /// <summary>
        /// A plain auto-property with no change notification, so bindings do not see later
        /// assignments.
        /// </summary>
        public IWorkspaceMenu WorkspaceMenu { get; set; }

        private IWorkspace _Workspace;

        public IWorkspace Workspace
        {
            get
            {
                return this._Workspace;
            }

            set
            {
                this._Workspace = value;
                this.OnPropertyChanged("Workspace");
            }
        }

        #endregion
    }
}
