/*
 * Plugs a Power Boss tool into the host shell as a Prism module whose imported services are filled
 * in by MEF before Initialize runs. Initialize registers a launch activity, maps the project item
 * type and an editor factory for characterization items, and hooks the workspace context menu.
 * Opening a characterization item builds either a new-platform editor or the main view, chosen by
 * its selected platform name. Saving a new-platform editor renames the owning project, clears that
 * name and reopens the item, so the main view comes up next. The Workspace setter keeps an
 * ItemModified subscription that reloads a project's characterization whenever one of its
 * characterization items changes.
 */
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.Framework;
using Intel.NORLAVEX.Framework.DocumentModel;
using Intel.NORLAVEX.Framework.DocumentModel.DataModel;
using Intel.NORLAVEX.PowerBoss.DocumentModel;
using Intel.NORLAVEX.PowerBoss.Model;
using Intel.NORLAVEX.PowerBoss.ViewModel;
using Intel.NORLAVEX.TTC.Interfaces.DocumentModel;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using CommonServiceLocator;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shell;
using System.Windows.Threading;
using System.Xml.XPath;

namespace Intel.NORLAVEX.PowerBoss
{
    /// <summary>
    /// WhenAvailable makes Prism initialize the module as soon as it is available, rather than on
    /// demand.
    /// </summary>
    [ModuleExport(typeof(PBModule), InitializationMode = InitializationMode.WhenAvailable)]
    public class PBModule : IModule
    {
        public PBModule()
        {
            // Both commands report that they can always run. The result command loads an XML
            // results file; the setting command starts a new project.
            OpenPowerBossResultCommand = new DelegateCommand(OnPowerBossResults, () => true);
            OpenPowerBossSettingCommand = new DelegateCommand<IFolder>(OnNewHotspotEstimation, x => true);
        }

        [Import]
        public IShell Shell { get; set; }

        [Import]
        public IWorkspaceEditors Editors { get; set; }

        [Import]
        public IPageContainer PageContainer { get; set; }

        [Import]
        public ITaskManager TaskMgr { get; set; }

        /// <summary>
        /// Backing field that lets the setter move the ItemModified subscription from the old
        /// workspace to the new one.
        /// </summary>
        private IWorkspace _Workspace;

        [Import]
        public IWorkspace Workspace
        {
            get 
            { 
                return _Workspace; 
            }
            set
            {
                // Null is allowed on either side: the old workspace is unhooked and the new one
                // hooked only when present, so events come from at most the workspace currently
                // held.
                if (!ReferenceEquals(value, _Workspace))
                {
                    if (_Workspace != null)
                    {
                        _Workspace.ItemModified -= OnWorkspaceItemModified;
                    }

                    _Workspace = value;

                    if (_Workspace != null)
                    {
                        _Workspace.ItemModified += OnWorkspaceItemModified;
                    }
                }
            }
        }

        [Import]
        public IWorkspaceMenu WorkspaceMenu { get; set; }
        

        [Import(typeof(IServiceLocator))]
        public IServiceLocator ServiceLocator { get; set; }

        public ICommand OpenPowerBossSettingCommand { get; protected set; }
        public ICommand OpenPowerBossResultCommand { get; protected set; }

        public void Initialize()
        {
            // Our commands need the shell to interact with the rest of NORLAVEX
            if (Shell == null)
            {
                // Initialize throws when the Shell import is missing, before any registration
                // takes place.
                throw new ArgumentNullException("Shell");
            }

            // Register our custom menus
            this.RegisterMenus(Shell.MenuComposer);

            // Register our activities
            RegisterActivities(ServiceLocator.GetInstance<IActivityManager>());

            // Register ourselves to handle items within the NORLAVEX Workspace
            this.RegisterWorkspaceHandlers(this.Workspace);
        }

        public void RegisterMenus(IMenuComposer composer)
        {
        }

        public void RegisterActivities(IActivityManager manager)
        {
            // The tile runs OpenPowerBossSettingCommand, which reaches OnNewHotspotEstimation;
            // with a null parameter that creates a new project.
            manager.Add(new Framework.Activity
            {
                Category = "Power Delivery Analysis",
                Title = "Power Boss",
                Icon = new BitmapImage(new Uri("/Common;component/Images/48x48/PowerBoss-icon.png", UriKind.Relative)),
                Command = this.OpenPowerBossSettingCommand,
                Priority = 1000,
            });
        }

        private void OnPowerBossResults()
        {
            OpenFileDialog o = new OpenFileDialog();
            o.Filter = "XML files|*.xml";
            // The dialog starts under the user's Documents folder in a Thermal Design
            // Studio\powerboss subfolder.
            o.InitialDirectory = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Thermal Design Studio", "powerboss");

            if (o.ShowDialog() == true)
            {
                Results r = null;
                try
                {
                    // The file is parsed here only to check that it loads; the parsed Results
                    // object is not passed on.
                    r = ResultsReader.Read(o.FileName);
                }

                catch (Exception ex)
                {
                    // A read failure is reported through the message box service, and the method
                    // returns without opening an editor.
                    Intel.NORLAVEX.Common.Utilities.ServiceLocator.Get<Intel.NORLAVEX.Common.Interfaces.IMessageBoxService>().ShowError("Problem Loading Results", ex.Message, ex);
                    return;
                }

                if (r == null)
                {
                    return;
                }

                // The editor receives only the file path, not the parsed Results object.
                HotspotEstimationResults ht = new HotspotEstimationResults() { FullPath = o.FileName };
                Editors.OpenEditor(ht);

            }
        }


        private void RegisterWorkspaceHandlers(IWorkspace workspace)
        {
            // Associates the project item type string with PowerBossProject in the workspace item
            // factory.
            IWorkspaceItemFactory.Register(IPowerBossProjectType.ITEM_TYPE, typeof(PowerBossProject));

            // Makes OnEditPowerBoss the view factory for characterization items opened in the
            // editors.
            this.Editors.Register(PowerBossCharacterizationItem.ITEM_TYPE, OnEditPowerBoss);

            this.WorkspaceMenu.PrepareMenu += OnShowWorkspaceMenu;
        }

        private void OnShowWorkspaceMenu(PrepareWorkspaceMenuArgs args)
        {
            // A null selection counts as zero items, so the menu entry appears only when exactly
            // one item is selected.
            int nSelected = args.SelectedItems == null ? 0 : args.SelectedItems.Count();
            if (nSelected != 1)
            {
                return;
            }

            IWorkspaceItem item = args.SelectedItems.First();
            // Only folders and Power Boss projects qualify; other item types get no entry.
            if (item.ItemType != PredefinedTypes.FOLDER && item.ItemType != IPowerBossProjectType.ITEM_TYPE)
            {
                return;
            }

            IPowerBossProject project = item.Owner<IPowerBossProject>(true);
            if (project == null)
            {
                return;
            }

            List<System.Windows.Controls.Control> list = new List<System.Windows.Controls.Control>();
            // The selected item travels with the menu item as its CommandParameter.
            list.Add(new System.Windows.Controls.MenuItem
            {
                Header = "Virtual Sensor Estimation",
                Icon = WPFUtils.GetImage("/Common;component/Images/16x16/tools-sum.png"),
                CommandParameter = item,
            });

            // The entry goes into the ADD region with order 1000.
            args.AddMenu(WorkspaceMenuRegions.ADD, list, 1000);
        }

        /// <summary>
        /// Returns null when the item is not a characterization item, so no view is produced.
        /// </summary>
        private FrameworkElement OnEditPowerBoss(IWorkspaceItem item)
        {
            IPowerBossCharacterizationItem w = item as IPowerBossCharacterizationItem;
            if (w == null)
            {
                return null;
            }
            ConfigFile file = null;

            // The wait cursor covers loading the characterization file and building the view.
            using (new WaitCursor())
            {
                // Load the document, and then create a view model 
                file = null;
                file = w.CharacterizationFile;

                Intel.NORLAVEX.Common.TelemetryClass.TelemetryClass.SingleTelemetryObject.RecordTelemetryEvent("Power Boss", 1);

                // The "<New>" name selects the new-platform editor. After a successful save,
                // OnPowerBossCharacterizationSaved clears the name to "" and reopens the item,
                // which then takes the else branch and shows PowerBossMain.
                if (w.SelectedPlateFormName == "<New>")
                {
                    PowerBossViewModel viewModel = new PowerBossViewModel(file, true);
                    var view = new PowerBossEditorView(viewModel);
                    IPageContainerProperties.SetPageTitle(view, viewModel, "EditorTitle");
                    // Hooking DocumentSaved is how a saved new platform name reaches the rename
                    // logic.
                    view.DocumentSaved += OnPowerBossCharacterizationSaved;
                    return view;
                }
                else
                {
                    PowerBossMain view = new PowerBossMain(file, false);

                    //Load readme file
                    TextRange textRange = new TextRange(view.rtbEditor.Document.ContentStart, view.rtbEditor.Document.ContentEnd);
                    // The readme is expected next to the executing assembly. If it is missing, the
                    // FileStream constructor throws FileNotFoundException out of this method.
                    string path = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\PowerBoss_ReadMe.rtf";
                    FileStream fStream = new FileStream(path, FileMode.Open, FileAccess.Read);
                    textRange.Load(fStream, System.Windows.DataFormats.Rtf);
                    fStream.Close();

                    // The page is titled with the parent item's name rather than the
                    // characterization's own name.
                    string hsTitle = w.Parent.Name;
                    IPageContainerProperties.SetPageTitle(view, hsTitle);
                    return view;
                }
            }
        }

        /// <summary>
        /// Renames the owning project after the platform name entered in a new-platform editor,
        /// then swaps that editor for the main view.
        /// </summary>
        void OnPowerBossCharacterizationSaved(Object sender)
        {
            PowerBossEditorView p = sender as PowerBossEditorView;
            if (p == null)
            {
                return;
            }

            IWorkspaceItem item = Editors.GetItem(p);

            if (item == null)
            {
                return;
            }

            IProject proj = item.Owner<IPowerBossProject>(false);
            if (proj == null)
            {
                return;
            }

            PowerBossViewModel vm = p.PowerBossEditorViewModel;

            // The name is trimmed first, so " Alpha " is validated and used as "Alpha".
            string platform_name = vm.Characterization.Name.Trim();

            // An empty name, an invalid file name or a name clash each stop the rename silently,
            // with no message.
            if (string.IsNullOrEmpty(platform_name))
            {
                return;
            }

            if (!FileUtilities.IsValidFileName(platform_name))
            {
                return;
            }

            // Only the workspace's direct children are compared against the new name.
            IWorkspaceItem temp = Workspace.Children.FirstOrDefault(i => i.Name == platform_name);
            if (temp != null)
            {
                return;
            }

            try
            {
                // The order matters: the rename happens first, then the old editor is closed, then
                // the cleared name makes the reopened editor show the main view.
                proj.Rename(platform_name);

                this.Editors.CloseEditors(item);

                PowerBossProject parentProj = item.Parent as PowerBossProject;
                if (parentProj != null)
                {
                    parentProj.Characterization.SelectedPlateFormName = "";
                    Editors.OpenEditor(parentProj.Characterization);
                }
            }
            catch (Exception e)
            {
                // Errors from renaming or reopening are shown in a message box instead of
                // propagating to the save caller.
                MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        void OnWorkspaceItemModified(IWorkspaceItem item, WorkspaceItemEventArgs e)
        {
            // Only characterization item changes matter; other modified items are ignored.
            if (item.ItemType == PowerBossCharacterizationItem.ITEM_TYPE)
            {
                PowerBossProject proj = item.Owner<PowerBossProject>(false);
                if (proj != null)
                {
                    using (new WaitCursor())
                    {
                        // The wait cursor stays up while the owning project's characterization
                        // reloads.
                        proj.Characterization.Reload();
                    }
                }
            }
        }

        private void OnNewHotspotEstimation(IFolder parent)
        {
            // Only a null parent does anything: a new project is created through the selector, and
            // its characterization editor is opened.
            if (parent == null)
            {
                IPowerBossProjectSelector selector = ServiceLocator.GetInstance<IPowerBossProjectSelector>();
                var project = selector.CreateProject(true);
                if (project == null)
                {
                    // A null result from CreateProject ends the method without opening anything.
                    return;
                }
                parent = project;
                Editors.OpenEditor(project.Characterization);
            }
        }

        /// <summary>
        /// Sets the page title before adding the view through Shell.PageContainer, not through the
        /// imported PageContainer property.
        /// </summary>
        public void ShowNewPage(string name, FrameworkElement view)
        {
            // Set the page name to our title
            IPageContainerProperties.SetPageTitle(view, name);

            // Add the view to the page container
            Shell.PageContainer.AddPage(view);
        }
    }
}
