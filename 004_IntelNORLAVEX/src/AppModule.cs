using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Intel.NORLAVEX.Common;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.Framework;
using Intel.NORLAVEX.Framework.DocumentModel;
using Intel.NORLAVEX.Framework.Library;
using Intel.NORLAVEX.Framework.View;
using Intel.NORLAVEX.Framework.ViewModel;
using Intel.NORLAVEX.TTC.Models;
using Intel.NORLAVEX.TTC.Controls;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Win32;
using Intel.NORLAVEX.Common.TelemetryClass;

namespace Intel.NORLAVEX
{
    /// <summary>
    /// Publicly exports <see cref="IModule"/> so this module can be discovered and initialized.
    /// Receives the default initialization mode.
    /// Note: You can specify <see cref="InitializationMode.OnDemand"/> if you want to manually control
    /// when the module is initialized using <see cref="IModuleManager.LoadModule(string)"/>.
    /// </summary>
    [ModuleExport(typeof(AppModule), InitializationMode = InitializationMode.WhenAvailable)]
    public class AppModule : IModule
    {
        [Import]
        public IWorkspace Workspace { get; set; }

        [Import]
        public IWorkspaceMenu WorkspaceMenu { get; set; }

        [Import]
        public IMenuComposer MenuComposer { get; set; }

        [Import]
        public IShell Shell { get; set; }

        [Import]
        public IWorkspaceEditors Editors { get; set; }

        [Import]
        public IPageContainer PageContainer { get; set; }

        [Import]
        public IToolBarContainer ToolBarContainer { get; set; }

        [Import]
        public IServiceLocator ServiceLocator { get; set; }

        [ImportMany("User", typeof(ILibraryCatalogSource))]
        public IEnumerable<ILibraryCatalogSource> UserCatalogSources { get; set; }

        [Import]
        public ILibraryManager LibraryManager { get; set; }

        public ICommand NewWorkspaceCommand { get; protected set; }

        public ICommand OpenWorkspaceCommand { get; protected set; }

        public ICommand SaveAllCommand { get; protected set; }

        public ICommand ShowWelcomePageCommand { get; protected set; }

        public ICommand OpenLibrariesManagerCommand { get; protected set; }

        public ICommand ExportLibraryCommand { get; protected set; }

        public ICommand OnMenuProgramCheck { get; protected set; }

        WelcomeItem _WelcomeItem = new WelcomeItem();

        public AppModule()
        {
            NewWorkspaceCommand        = new DelegateCommand(OnNewWorkspace, () => true);
            OpenWorkspaceCommand       = new DelegateCommand<string>(OnOpenWorkspace, x => true);
            SaveAllCommand             = new DelegateCommand(OnSaveAll, () => true);
            ShowWelcomePageCommand     = new DelegateCommand(OnShowWelcomePage, () => true);
            OpenLibrariesManagerCommand= new DelegateCommand(OnOpenLibrariesManager);
            ExportLibraryCommand       = new DelegateCommand<IProject>(OnExportLibrary);
            OnMenuProgramCheck = new DelegateCommand(OnTelemetryEnable);
        }

        public void Initialize()
        {
            Shell.Closing += OnShellClosing;

            Shell.SaveAllCommand.RegisterCommand(SaveAllCommand);

            InitializeMenus();
            InitializeToolBars();
            InitializeWorkspace();
            InitializePages();

            WorkspaceMenu.PrepareMenu += OnShowWorkspaceMenu;
        }

        private void InitializeWorkspace()
        {
            Editors.Register(WelcomeItem.ITEM_TYPE, OnCreateWelcomePage);

            Workspace.WorkspaceReset += OnWorkspaceReset;
            String autoWorkspaceFile = System.IO.Path.Combine(ConfigSettings.DefaultWorkspaceFolderName, "Workspace.tdsws");

            String file = null;

            if (Utilities.IsApplicationUnderTest())
            {
                autoWorkspaceFile = Path.Combine(FileUtilities.GetTmpDir(), "TestWorkspace", "TestWorkspace.tdsws");
            }
            else
            {
                MRUList<String> workspaces = AppSettings.Instance.WorkspacesMRU;

                if (workspaces != null)
                    file = workspaces.MRUItem;
            }

            try
            {
                if (file != null && !File.Exists(file))
                {
                    file = null;
                }
            }
            catch
            {
                file = null;
            }
            if (file == null)
            {
                file = autoWorkspaceFile;
            }

            if (File.Exists(file))
            {
                Workspace.Open(file);
            }
            else
            {
                Workspace.Create(file);
            }
        }

        private void InitializeMenus()
        {
            ResourceDictionary dictionary = new ResourceDictionary();
            dictionary.Source = new Uri("/Intel.NORLAVEX;component/AppMenus.xaml", UriKind.Relative);

            foreach (var key in dictionary.Keys)
            {
                MenuItemCollection collection = dictionary[key] as MenuItemCollection;

                collection.DataContext = this;

                MenuRegions region = (MenuRegions)Enum.Parse(typeof (MenuRegions), key.ToString());

                MenuComposer.AddMenu(region, collection, 2000);
            }
        }

        private void InitializeToolBars()
        {
            var toolbar = new AppToolBar();

            toolbar.Workspace = Workspace;
            toolbar.WorkspaceMenu = WorkspaceMenu;
            toolbar.Shell = Shell;

            toolbar.DataContext = this;

            ToolBarContainer.AddToolBar(toolbar, 0);
        }

        private void InitializePages()
        {
            Editors.OpenEditor(_WelcomeItem);

            PageContainer.CollectionChanged += OnPageContainerChanged;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPageContainerChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            int pages = PageContainer.Pages.Count();

            if (pages == 0)
            {
                if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    if (e.OldItems.Count != 1 || !(e.OldItems[0] is WelcomeView))
                    {
                        Editors.OpenEditor(_WelcomeItem);
                    }
                }
            }
            else if (pages == 2)
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    if (e.NewItems != null && e.NewItems.Count > 0 && !(e.NewItems[0] is WelcomeView))
                    {
                        Editors.CloseEditors(_WelcomeItem);
                    }
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private FrameworkElement OnCreateWelcomePage(IWorkspaceItem arg)
        {
            var page = ServiceLocator.GetInstance<WelcomeView>();

            IPageContainerProperties.SetPageTitle(page, "Welcome");

            return page;
        }

        private void OnShowWelcomePage()
        {
            Editors.OpenEditor(_WelcomeItem);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="workspace"></param>
        private void OnWorkspaceReset(IWorkspace workspace)
        {
            if (_WelcomeItem.Parent == null)
            {
                workspace.Children.Insert(0, _WelcomeItem);
            }

            Editors.OpenEditor(_WelcomeItem);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnShellClosing(object sender, CancelEventArgs e)
        {
            e.Cancel = !SaveWorkspaceIfModified();

            return;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="args"></param>
        void OnShowWorkspaceMenu(PrepareWorkspaceMenuArgs args)
        {
            int count = args.SelectedItems == null ? 0 : args.SelectedItems.Count();

            if (count != 1)
                return;

            IWorkspaceItem item = args.SelectedItems.First();

            if (item is IProject)
            {
                PrepareIProjectItemMenu(item as IProject, args);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="args"></param>
        private void PrepareIProjectItemMenu(IProject parent, PrepareWorkspaceMenuArgs args)
        {
            if (parent == null)
                return;

            List<Control> ItemMenu = new List<Control>();

            ItemMenu.Add(new MenuItem
            {
                Header = "Export Library",
                Icon = WPFUtils.GetImage(@"/Common;component/Images/16x16/go-up.png"),
                Command = ExportLibraryCommand,
                CommandParameter = parent,
            });

            args.AddMenu(WorkspaceMenuRegions.COMMON_ACTIONS, ItemMenu, 2000);
        }

        private void OnExportLibrary(IProject Project)
        {
            LibraryExporter.ExportLibrary(UserCatalogSources, Project);
        }

        #region Workspace Management

        private void OnNewWorkspace()
        {
            if (!SaveWorkspaceIfModified())
                return;

            NewWorkspaceDlg dlg = new NewWorkspaceDlg()
            {
                Owner = this.Shell as Window,
                Directory = Path.GetDirectoryName(Workspace.BaseDirectory)
            };

            if ( (dlg.ShowDialog().GetValueOrDefault() == false))
                return;

            Workspace.Create(dlg.FileName);

            AppSettings.Instance.WorkspacesMRU.AddMRU(dlg.FileName);
        }

        private void OnOpenWorkspace(String path)
        {
            if (!SaveWorkspaceIfModified())
                return;

            if (path == null)
            {
                Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();

                dialog.Title = "Open Power and Thermal Design Studio Workspace";
                dialog.Filter = "Workspace Files|*.tdsws";
                dialog.InitialDirectory = Workspace.BaseDirectory;

                if ((dialog.ShowDialog().GetValueOrDefault() == false))
                    return;

                path = dialog.FileName;
            }

            Workspace.Open(path);
            AppSettings.Instance.WorkspacesMRU.AddMRU(path);
        }

        private void OnOpenLibrariesManager()
        {
            LibrariesManagerViewModel viewModel = new LibrariesManagerViewModel(LibraryManager);
            LibrariesManagerView view = new LibrariesManagerView(viewModel);
            view.Owner = System.Windows.Application.Current.MainWindow;
            view.WindowStartupLocation =  WindowStartupLocation.CenterOwner;

            if (view.ShowDialog().GetValueOrDefault())
            {
                viewModel.Commit();
            }
        }

        private void OnSaveAll()
        {
            try
            {
                Workspace.Save();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        private bool IsWorkspaceModified()
        {
            bool result = false;

            Workspace.VisitSubtree(item => 
            { 
                if (item.Modified) 
                    result = true; 
            });

            return result;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns>true if modified indicator could be reset successfully.</returns>
        private bool SaveWorkspaceIfModified()
        {
            var items = new List<IWorkspaceItem>();

            Workspace.VisitSubtree(item => { if (item.Modified) items.Add(item); });

            if (items.Count == 0)
                return true;

            var choice = MessageBox.Show("Some modifications have not been saved yet.\nWould you like to save them?", 
                                            "Save Workspace",
                                            MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

            if (choice == MessageBoxResult.Cancel)
                return false;

            if (choice == MessageBoxResult.Yes)
            {
                Workspace.Save();
            }
            else if (choice == MessageBoxResult.No)
            {
                foreach (var item in items)
                {
                    item.Modified = false;
                }
            }

            return true;
        }
        #endregion

        private void OnTelemetryEnable()
        {
            //Check Telemetry reporting is enabled
            if (TelemetryClass.SingleTelemetryObject.IS_TELEMETRY_ENABLE)
            {
                TelemetryClass.SingleTelemetryObject.InitTelemetry();
            }
        }
    }
}
