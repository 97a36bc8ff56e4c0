/*
 * Plugs a thermal "Virtual Sensor Estimation" feature into the host shell through Prism and MEF.
 * Initialize adds a File menu entry, an activity tile, workspace item types with their editor
 * factories, a workspace context-menu hook and a handler for modified workspace items. A settings
 * page loads its model from a fixed settings file in the estimation folder. When that model raises
 * ResultsReady, the results are saved beside it and a results editor is opened. A results page can
 * ask for a plot, which needs an input directory holding CSV files and prompts for one when none
 * is found.
 */
namespace Intel.NORLAVEX.PTherm
{
    using Intel.NORLAVEX.Common.Interfaces;
    using Intel.NORLAVEX.Common.TelemetryClass;
    using Intel.NORLAVEX.Common.Utilities;
    using Intel.NORLAVEX.Common.Converters;
    using Intel.NORLAVEX.Framework;
    using Intel.NORLAVEX.Framework.DocumentModel;
    using Intel.NORLAVEX.Framework.DocumentModel.DataModel;
    using Intel.NORLAVEX.TTC.Interfaces;
    using Intel.NORLAVEX.TTC.Interfaces.DocumentModel;
    using Intel.NORLAVEX.TTC.Interfaces.Engine;
    using Intel.NORLAVEX.PTherm.Model;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.MefExtensions.Modularity;
    using Microsoft.Practices.Prism.Modularity;
    using CommonServiceLocator;
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using System.IO;

    /// <summary>
    /// Exported as a Prism module with WhenAvailable, so it is initialized as soon as the catalog
    /// makes it available rather than on demand.
    /// </summary>
    [ModuleExport(typeof(PThermModule), InitializationMode = InitializationMode.WhenAvailable)]
    public class PThermModule : IModule
    {
        /// <summary>
        /// The [Import] properties are filled by MEF composition before Initialize runs; only Shell
        /// is checked for null there.
        /// </summary>
        [Import]
        public IShell Shell { get; set; }

        [Import]
        public IWorkspaceEditors Editors { get; set; }

        [Import]
        public IPageContainer PageContainer { get; set; }

        [Import]
        public ITaskManager TaskMgr { get; set; }

        [Import]
        public IWorkspace Workspace { get; set; }

        [Import]
        public IWorkspaceMenu WorkspaceMenu { get; set; }

        [Import(typeof(IServiceLocator))]
        public IServiceLocator ServiceLocator { get; set; }

        [Import]
        public IObjectFactory SimObjectFactory { get; set; }

        [Import]
        public ICalculationEngine SimEngine { get; set; }

        /// <summary>
        /// Takes an IFolder parameter; the activity tile sets no CommandParameter, so launching
        /// from it passes null and a new project is created first.
        /// </summary>
        public ICommand OpenPThermSettingsCommand { get; protected set; }

        public ICommand OpenPThermResultsCommand { get; protected set; }

        public PThermModule()
        {
            // Both commands are always executable, because their can-execute delegates return true
            // unconditionally.
            OpenPThermSettingsCommand = new DelegateCommand<IFolder>(OnNewHotspotEstimation, x => { return true; });
            OpenPThermResultsCommand = new DelegateCommand(OnOpenPThermResults, () => { return true; });
        }

        /// <summary>
        /// Called by Prism once the module is loaded; throws if the Shell import was not supplied.
        /// </summary>
        public void Initialize()
        {
            if (this.Shell == null)
            {
                throw new ArgumentNullException("Shell");
            }

            this.RegisterMenus(Shell.MenuComposer);
            this.RegisterActivities(ServiceLocator.GetInstance<IActivityManager>());
            this.RegisterWorkspaceHandlers(this.Workspace);
        }

        public void RegisterMenus(IMenuComposer composer)
        {
            // Adds a single entry to the File menu region at position 0.
            composer.AddMenu(MenuRegions.FILE, new MenuItem[] 
            { 
                new MenuItem()
                {
                    Header = "Estimation Results...",
                    Icon = WPFUtils.GetImage("/Common;component/Images/16x16/estimation-results.png"),
                    Command = OpenPThermResultsCommand
                }
            }, 0);
        }

        public void RegisterActivities(IActivityManager manager)
        {
            manager.Add(new Activity()
            {
                Category = "Thermal Analysis",
                Title = "Virtual Sensor Estimation",
                Icon = new BitmapImage(new Uri("/Common;component/Images/48x48/office-chart-scatter.png", UriKind.Relative)),
                Command = OpenPThermSettingsCommand,
                Priority = 1000,
            });
        }

        /// <summary>
        /// The file is parsed here only to validate it: on any exception an error box is shown and
        /// nothing opens, and the parsed object is discarded because the editor receives just the
        /// file path.
        /// </summary>
        private void OnOpenPThermResults()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "XML files|*.xml";

            bool? result = dialog.ShowDialog();
            if (result == true)
            {
                // Also covers a reader that returns null without throwing; in that case no editor
                // is opened and no message is shown.
                Results results = null;
                try
                {
                    results = ResultsReader.Read(dialog.FileName);
                }
                catch (Exception ex)
                {
                    Intel.NORLAVEX.Common.Utilities.ServiceLocator.Get<IMessageBoxService>().ShowError("Problem Loading Results", ex.Message, ex);
                    return;
                }

                if (results != null)
                {
                    var item = new HotspotEstimationResults() { FullPath = dialog.FileName };
                    this.Editors.OpenEditor(item);
                }
            }
        }

        /// <summary>
        /// Each item type is paired with a factory type and an editor callback, so workspace items
        /// of these types open through the two handlers below.
        /// </summary>
        private void RegisterWorkspaceHandlers(IWorkspace workspace)
        {
            IWorkspaceItemFactory.Register(HotspotEstimationResults.ITEM_TYPE, typeof(HotspotEstimationResults));
            IWorkspaceItemFactory.Register(HotspotEstimation.ITEM_TYPE, typeof(HotspotEstimation));
            this.Editors.Register(HotspotEstimationResults.ITEM_TYPE, this.OnOpenResultsWorkspaceItem);
            this.Editors.Register(HotspotEstimation.ITEM_TYPE, this.OnOpenSettingsWorkspaceItem);

            this.WorkspaceMenu.PrepareMenu += this.OnShowWorkspaceMenu;

            workspace.ItemModified += this.OnWorkspaceItemModified;
        }

        private void OnShowWorkspaceMenu(PrepareWorkspaceMenuArgs args)
        {
            // Of all possible selection counts, only exactly one selected item goes on. Zero, a
            // null selection and several items all return without adding a menu.
            int count = (args.SelectedItems == null) ? 0 : args.SelectedItems.Count();
            switch (count)
            {
                case 0:
                    return;
                default:
                    return;
                case 1:
                    break;
            }

            IWorkspaceItem item = args.SelectedItems.First();
            // The entry is offered only on folders and thermal project nodes, and only when an
            // owning thermal project can be found.
            if ((item.ItemType != PredefinedTypes.FOLDER) && (item.ItemType != IThermalProjectType.ITEM_TYPE))
            {
                return;
            }

            IThermalProject project = item.Owner<IThermalProject>(true);
            if (project == null)
            {
                return;
            }

            var controls = new List<Control>();
            controls.Add(new MenuItem()
            {
                Header = "Virtual Sensor Estimation",
                Icon = WPFUtils.GetImage("/Common;component/Images/16x16/tools-sum.png"),
                Command = this.OpenPThermSettingsCommand,
                CommandParameter = item,
            });

            // Added to the ADD region with priority 1000, and the selected item becomes the
            // command parameter, which is used as the parent folder.
            args.AddMenu(WorkspaceMenuRegions.ADD, controls, 1000);
        }


        /// <summary>
        /// When a characterization item changes, every open settings page of that item's project
        /// is given that project's platform. Pages of other projects are left as they are.
        /// </summary>
        private void OnWorkspaceItemModified(IWorkspaceItem item, WorkspaceItemEventArgs e)
        {
            if (item.ItemType == ICharacterizationItemType.ITEM_TYPE)
            {
                IThermalProject project = item.Owner<IThermalProject>(false);
                if (project == null)
                {
                    return;
                }

                foreach (FrameworkElement element in PageContainer.Pages)
                {
                    // Each settings page is attached to its estimation folder in the editors map.
                    SettingsView settings = element as SettingsView;
                    // Only SettingsView pages are considered; Editors.GetItem returns the
                    // workspace item each page was opened for.
                    IWorkspaceItem folder = settings != null ? Editors.GetItem(settings) : null;
                    if (folder != null && folder.Owner<IThermalProject>(false) == project)
                    {
                        settings.Model.Platform = project.Platform;
                    }
                }
            }
        }

        /// <summary>
        /// The item must be a HotspotEstimation owned by a thermal project, because both the cast
        /// result and the project are dereferenced without null checks.
        /// </summary>
        protected FrameworkElement OnOpenSettingsWorkspaceItem(IWorkspaceItem item)
        {
            var hotspot_folder = item as HotspotEstimation;
            IThermalProject project = hotspot_folder.Owner<IThermalProject>(false);
            // Settings live under a fixed file name in the estimation folder's base directory; the
            // results handler below reads the same path.
            string filename = Path.Combine(hotspot_folder.BaseDirectory, "Virtual Sensor Estimation.pthermsettings");
            SettingsModel model = new SettingsModel(filename)
            {
                Platform = project.Platform,
                TaskMgr = TaskMgr,
                SimObjectFactory = SimObjectFactory,
                SimEngine = SimEngine
            };
            // Saved settings are read after Platform and the services are assigned.
            model.ReadXml();

            using (WaitCursor wait = new WaitCursor())
            {
                SettingsView page = new SettingsView(model) { TaskMgr = this.TaskMgr };
                // The closure captures this folder, so results from this page are always filed
                // under the estimation that opened it.
                model.ResultsReady += (Results r) => OnPThermResultsReady(r, hotspot_folder);
                // The page title is bound one-way to the folder's Name and the model's HasChanges,
                // so renames and unsaved edits update the title through TitleConverter.
                var multi = new MultiBinding() { Converter = new TitleConverter() };
                multi.Bindings.Add(new Binding() { Source = hotspot_folder, Path = new System.Windows.PropertyPath("Name"), Mode = BindingMode.OneWay });
                multi.Bindings.Add(new Binding() { Source = model, Path = new System.Windows.PropertyPath("HasChanges"), Mode = System.Windows.Data.BindingMode.OneWay });
                IPageContainerProperties.SetPageTitle(page, multi);

                return page;
            }
        }

        /// <summary>
        /// Returns null for items that are not HotspotEstimationResults; read errors from
        /// ResultsReader are not caught here.
        /// </summary>
        protected FrameworkElement OnOpenResultsWorkspaceItem(IWorkspaceItem item)
        {
            HotspotEstimationResults results_item = item as HotspotEstimationResults;
            if (results_item == null)
            {
                return null;
            }

            Results results = new Results();
            results = ResultsReader.Read(results_item.FullPath);

            // Results inside an estimation folder take InputDir from that folder's settings, and
            // their path is reset to the folder's fixed results file; a standalone results file
            // keeps its own path.
            HotspotEstimation hotspot_folder = results_item.Parent as HotspotEstimation;
            if (hotspot_folder != null)
            {
                string filename = Path.Combine(hotspot_folder.BaseDirectory, "Virtual Sensor Estimation.pthermsettings");
                var settings_model = new SettingsModel(filename);
                settings_model.ReadXml();

                results.InputDir = settings_model.InputDir;
                results.FullPath = Path.Combine(hotspot_folder.BaseDirectory, "Results.pthermresults");
            }
            else
            {
                results.FullPath = results_item.FullPath;
            }

            using (WaitCursor wait = new WaitCursor())
            {
                ResultsView results_view = new ResultsView(results);
                // Plot requests are routed to OnPThermResultsPlot together with the results item,
                // so that the plot page can be attached to that item.
                results_view.PlotRequested += (Results r) => OnPThermResultsPlot(results_item, r);
                IPageContainerProperties.SetPageTitle(results_view, "Estimation Results");
                return results_view;
            }
        }

        /// <summary>
        /// Only the first existing results child is removed before the parent is notified; the new
        /// results are then saved to the fixed Results.pthermresults path and parent.Results is
        /// opened in an editor.
        /// </summary>
        public void OnPThermResultsReady(Results results, HotspotEstimation parent)
        {
            IWorkspaceItem existing_results_item = parent.Children.FirstOrDefault(child => child is HotspotEstimationResults);
            if (existing_results_item != null)
            {
                existing_results_item.Remove(true);
            }

            parent.OnPThermResultsReady();
            results.FullPath = Path.Combine(parent.BaseDirectory, "Results.pthermresults");
            results.Save();
            Editors.OpenEditor(parent.Results);
        }

        private void OnNewHotspotEstimation(IFolder parent)
        {
            // With no parent folder, the project selector is asked to create a project; if it
            // returns null, for example because the user cancelled, nothing is created.
            if (parent == null)
            {
                var service = ServiceLocator.GetInstance<IThermalProjectSelector>();
                var project = service.CreateProject(true);
                if (project == null)
                {
                    return;
                }

                parent = project as IFolder;
            }

            // PickNewName derives a name from "Virtual Sensor Estimation" within the parent, and
            // telemetry is recorded only after the editor has been opened.
            HotspotEstimation item = HotspotEstimation.Create(parent, parent.PickNewName("Virtual Sensor Estimation"));
            this.Editors.OpenEditor(item);
            TelemetryClass.SingleTelemetryObject.RecordTelemetryEvent("Virtual Sensor Estimation", 1, 0);
        }

        private void OnPThermResultsPlot(HotspotEstimationResults item, Results results)
        {
            bool just_ask_for_dir = true;
            try
            {
                // The stored directory is used only if it exists and directly contains at least
                // one .csv file. For example, an existing but empty folder gives Length 0 and the
                // user is asked. Any exception while probing is swallowed and also leads to
                // asking.
                if (string.IsNullOrEmpty(results.InputDir) == false && Directory.Exists(results.InputDir) )
                {
                    string[] csvs = Directory.GetFiles(results.InputDir, "*.csv");
                    if (csvs.Length > 0)
                    {
                        just_ask_for_dir = false;
                    }
                }
            }
            catch { }

            if (just_ask_for_dir)
            {
                var dialog = new System.Windows.Forms.FolderBrowserDialog();
                // The previous directory, even one that failed the check, preselects the dialog
                // when it is not null.
                if (results.InputDir != null)
                {
                    dialog.SelectedPath = results.InputDir;
                }

                var dialogResult = dialog.ShowDialog();
                if (dialogResult != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                // The chosen directory is set on a clone, so the Results instance passed in by the
                // results view keeps its original InputDir.
                results = results.Clone();
                results.InputDir = dialog.SelectedPath;
            }

            var view = new ResultsPlot(results);
            ShowNewPage("Estimation Plot", view);
            // The plot page is attached to the results item in the editors map once it has been
            // shown.
            Editors.AttachEditor(item, view);
        }

        /// <summary>
        /// Sets the page title before the page is added to the shell's page container.
        /// </summary>
        private void ShowNewPage(string name, FrameworkElement view)
        {
            IPageContainerProperties.SetPageTitle(view, name);
            Shell.PageContainer.AddPage(view);
        }
    }
}
