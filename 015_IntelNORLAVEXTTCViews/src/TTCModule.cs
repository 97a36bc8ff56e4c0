/*
 * Adds the thermal tools to a Prism shell through MEF. Initialize loads menus from a XAML resource
 * dictionary, adds start-page activities, and registers one editor factory per workspace item
 * type, along with a context-menu hook. The commands built in the constructor create projects,
 * simulations, power profiles, policies and power envelope folders, or open files from disk. Each
 * one either adds workspace items and asks Editors to open them, or builds a view and adds it as a
 * page. Results-ready and item-modified events push fresh data into the open pages by walking
 * Shell.PageContainer.Pages and matching each page's item to its owning project. The Workspace and
 * Libraries setters keep the event wiring and the library lists current.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using CommonServiceLocator;
using Microsoft.Win32;

using Intel.NORLAVEX.Common;
using Intel.NORLAVEX.Common.Controls;
using Intel.NORLAVEX.Common.Converters;
using Intel.NORLAVEX.Common.Interfaces;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.Framework;
using Intel.NORLAVEX.Framework.DocumentModel;
using Intel.NORLAVEX.Framework.Library;
using Intel.NORLAVEX.TTC.Interfaces.DocumentModel;
using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement;
using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement.DPTF;
using Intel.NORLAVEX.TTC.Models;
using Intel.NORLAVEX.TTC.Models.Characterization;
using Intel.NORLAVEX.TTC.Models.DocumentModel;
using Intel.NORLAVEX.TTC.Models.PowerEnvelope;
using Intel.NORLAVEX.TTC.Models.ThermalManagement;
using Intel.NORLAVEX.TTC.Models.ThermalManagement.DPTF;
using Intel.NORLAVEX.TTC.ViewModels;
using Intel.NORLAVEX.TTC.ViewModels.PowerEnvelope;
using Intel.NORLAVEX.TTC.ViewModels.ThermalManagement.DPTF;
using Intel.NORLAVEX.TTC.Views.PowerEnvelope;
using Intel.NORLAVEX.TTC.Views.ThermalManagement.DPTF;

using ServiceLocator = Intel.NORLAVEX.Common.Utilities.ServiceLocator;

namespace Intel.NORLAVEX.TTC.Views
{
/// <summary>
/// MEF exports this class as a Prism module. Initialize expects Shell, PrismServiceLocator,
/// Editors, WorkspaceMenu and Workspace to be imported by the time it runs, because it uses each of
/// them without creating any.
/// </summary>
[ModuleExport(typeof(TTCModule))]
public class TTCModule : IModule
{
    /// <summary>
    /// Backing field for the Workspace property, so the setter can detach its handler from the
    /// previous instance.
    /// </summary>
    private Intel.NORLAVEX.Framework.DocumentModel.IWorkspace _Workspace;
    /// <summary>
    /// Backing field for Libraries. It stays null until MEF sets the ImportMany property.
    /// </summary>
    private IEnumerable<Intel.NORLAVEX.Framework.Library.ILibrary> _Libraries;

    #region Prism Views
    /// <summary>
    /// Provides the menu composer used by RegisterMenus and the page container that the handlers
    /// below use to show, add and walk pages.
    /// </summary>
    [Import]
    public IShell Shell { get; set; }
    /// <summary>
    /// The setter keeps at most one ItemModified subscription, on whichever workspace is current,
    /// so characterization edits reach OnWorkspaceItemModified.
    /// </summary>
    [Import]
    public Intel.NORLAVEX.Framework.DocumentModel.IWorkspace Workspace
    {
        get { return _Workspace; }
        set
        {
            // Assigning the same instance again changes nothing, so the handler is never attached
            // twice to one workspace.
            if (value != _Workspace)
            {
                // Detach from the outgoing workspace first, so it stops calling into this module.
                if (_Workspace != null)
                    _Workspace.ItemModified -= OnWorkspaceItemModified;

                _Workspace = value;

                // A null value leaves the module with no subscription at all.
                if (_Workspace != null)
                    _Workspace.ItemModified += OnWorkspaceItemModified;
            }
        }
    }
    /// <summary>
    /// Passed to the simulation and power envelope view models so they can queue their
    /// calculations.
    /// </summary>
    [Import]
    public ITaskManager TaskMgr { get; set; }
    /// <summary>
    /// Maps item types to the factory methods registered in RegisterWorkspaceHandlers. It also
    /// links each open page to its item, which is why GetEditor and GetItem work in both directions
    /// below.
    /// </summary>
    [Import]
    public IWorkspaceEditors Editors { get; set; }
    /// <summary>
    /// Its PrepareMenu event lets OnShowWorkspaceMenu add entries to the workspace tree's context
    /// menu.
    /// </summary>
    [Import]
    public IWorkspaceMenu WorkspaceMenu { get; set; }
    /// <summary>
    /// With AllowRecomposition, MEF can assign this list again whenever libraries appear or
    /// disappear. Each assignment runs OnLibrariesModified, which returns early while Shell, its
    /// page container or Editors is still missing.
    /// </summary>
    [ImportMany(typeof(Intel.NORLAVEX.Framework.Library.ILibrary), AllowRecomposition=true)]
    public IEnumerable<Intel.NORLAVEX.Framework.Library.ILibrary> Libraries
    {
        get { return _Libraries; }
        set
        {
            _Libraries = value;
            // Pushes the new list into the simulation pages that are already open.
            OnLibrariesModified();
        }
    }
    /// <summary>
    /// Resolves IActivityManager and IThermalProjectSelector. It is separate from the
    /// ServiceLocator alias, which is used for IMessageBoxService.
    /// </summary>
    [Import(typeof(IServiceLocator))]
    public IServiceLocator PrismServiceLocator { get; set; }

    /// <summary>
    /// Commands
    /// </summary>
    public ICommand NewThermalProjectCommand { get; protected set; }
    public ICommand NewCharacterizationCommand { get; protected set; }
    public ICommand NewThermalSimulationCommand { get; protected set; }
    public ICommand NewPowerProfileCommand { get; protected set; }
    public ICommand NewThermalPolicyCommand { get; protected set; }
    public ICommand NewPowerEnvelopeCommand { get; protected set; }

    /// <summary>
    /// These open files or editors for existing data. They are bound from the menu XAML and from
    /// the activities registered below.
    /// </summary>
    public ICommand OpenPlatformEditorCommand { get; protected set; }
    public ICommand OpenCharacterizationCommand { get; protected set; }
    public ICommand OpenCalculatedResultsCommand { get; protected set; }
    public ICommand OpenThermalPolicyCommand { get; protected set; }
    public ICommand OpenPowerEnvelopeResultsCommand { get; protected set; }

    /// <summary>
    /// Asks every imported library to rescan its content.
    /// </summary>
    public ICommand RefreshCommand { get; protected set; }


    /// <summary>
    /// Typed DelegateCommand&lt;T&gt; instances receive the CommandParameter of whatever invokes
    /// them. A workspace context-menu entry passes the selected folder, while an activity without a
    /// parameter passes null, and the handlers then fall back to the project selector.
    /// </summary>
    public TTCModule()
    {
        NewThermalProjectCommand = new DelegateCommand(OnNewThermalProject);
        NewCharacterizationCommand = new DelegateCommand<Intel.NORLAVEX.TTC.Interfaces.DocumentModel.IThermalProject>(OnNewCharacterization);
        NewThermalSimulationCommand = new DelegateCommand<IFolder>(OnNewThermalSimulation);
        // The lambda drops the item returned by CreatePowerProfileItem, which the command has no
        // use for.
        NewPowerProfileCommand = new DelegateCommand<IFolder>(p => CreatePowerProfileItem(p));
        NewThermalPolicyCommand = new DelegateCommand<IFolder>(OnNewThermalPolicy);
        NewPowerEnvelopeCommand = new DelegateCommand<IFolder>(OnNewPowerEnvelope);

        // The nullable flag is true for the New Platform activity and false for Edit Platform. Any
        // value other than true means "edit".
        OpenPlatformEditorCommand = new DelegateCommand<bool?>(OnOpenPlatformEditor);
        OpenCharacterizationCommand = new DelegateCommand(OnOpenCharacterization);
        OpenCalculatedResultsCommand = new DelegateCommand(OnOpenCalculatedResults);
        OpenThermalPolicyCommand = new DelegateCommand(OnOpenThermalPolicyCommand);
        OpenPowerEnvelopeResultsCommand = new DelegateCommand(OnOpenPowerEnvelopeResults);
        RefreshCommand = new DelegateCommand(OnRefreshLibraries);
    }


    /// <summary>
    /// Initializes this instance.
    /// </summary>
    /// <exception cref="System.ArgumentNullException">Shell</exception>
    public void Initialize()
    {
        // Only Shell is checked, because RegisterMenus reads its MenuComposer immediately.
        if (Shell == null)
            throw new ArgumentNullException("Shell");

        RegisterMenus(Shell.MenuComposer);

        RegisterActivities(PrismServiceLocator.GetInstance<IActivityManager>());

        // Editors and the context-menu hook come last, after the menus and activities that invoke
        // the commands are in place.
        RegisterWorkspaceHandlers(Workspace);
    }

    /// <summary>
    /// One entry in the new-policy dialog. PolicyTemplate is the model instance that the chosen
    /// entry hands to ThermalPolicyItem.Create.
    /// </summary>
    private class PolicyPickerType : ListPickerDlg.ItemType
    {
        public IThermalManagementPolicy PolicyTemplate { get; set; }
    }
    #endregion


    /// <summary>
    /// Each key of ModuleMenus.xaml must be the name of a MenuRegions value, and each value must be
    /// a MenuItemCollection. Setting DataContext to this module lets the XAML bind to the command
    /// properties above.
    /// </summary>
    private void RegisterMenus(IMenuComposer composer)
    {
        ResourceDictionary resources = new ResourceDictionary() { Source = new Uri("/Intel.NORLAVEX.TTC.Views;component/ModuleMenus.xaml", UriKind.Relative) };

        foreach (object obj in resources.Keys)
        {
            MenuItemCollection menu = resources[obj] as MenuItemCollection;
            menu.DataContext = this;
            // Enum.Parse throws for a key that names no region, so every key in the dictionary has
            // to match a region name exactly.
            MenuRegions region = (MenuRegions)Enum.Parse(typeof(MenuRegions), obj.ToString());
            composer.AddMenu(region, menu);
        }
    }

    /// <summary>
    /// Adds five activities in two categories. New Platform and Edit Platform share one command and
    /// differ only in CommandParameter. The other three pass no parameter, so their handlers
    /// receive null and choose a project through the selector.
    /// </summary>
    public void RegisterActivities(IActivityManager manager)
    {
        manager.Add(new Activity()
        {
            Category = "Platform Thermal Simulation",
            Title = "New Platform",
            Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Common;component/Images/48x48/document-new.png", UriKind.Relative)),
            Command = OpenPlatformEditorCommand,
            CommandParameter = true,
            Priority = 0
        });

        manager.Add(new Activity()
        {
            Category = "Platform Thermal Simulation",
            Title = "Edit Platform",
            Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Common;component/Images/48x48/accessories-text-editor.png", UriKind.Relative)),
            Command = OpenPlatformEditorCommand,
            CommandParameter = false,
            Priority = 1
        });

        // Without a parameter, OnNewThermalSimulation receives null and asks the selector for a
        // project before creating the simulation folder.
        manager.Add(new Activity()
        {
            Category = "Platform Thermal Simulation",
            Title = "Simulate Platform",
            Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Common;component/Images/48x48/applications-other.png", UriKind.Relative)),
            Command = NewThermalSimulationCommand,
            Priority = 2
        });
        manager.Add(new Activity()
        {
            Category = "Platform Thermal Simulation",
            Title = "New Thermal Policy",
            Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Common;component/Images/48x48/thermal-policy.png", UriKind.Relative)),
            Command = NewThermalPolicyCommand,
            Priority = 3
        });

        // The priorities restart here because this activity belongs to a separate category,
        // Thermal Analysis.
        manager.Add(new Activity()
        {
            Category = "Thermal Analysis",
            Title = "Power Envelope Analysis",
            Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Common;component/Images/48x48/power-envelope.png", UriKind.Relative)),
            Command = NewPowerEnvelopeCommand,
            Priority = 1
        });

    }

    /// <summary>
    /// The module's item types are registered first, so the ITEM_TYPE keys below are known before
    /// factories are attached to them. Each factory returns a FrameworkElement, or null when the
    /// item is not of the expected kind or lacks what the page needs.
    /// </summary>
    private void RegisterWorkspaceHandlers(IWorkspace workspace)
    {
        Models.DocumentModel.Common.RegisterTypes();

        Editors.Register(SimulationFolder.ITEM_TYPE, OnEditSimulationFolder);
        Editors.Register(SimulationResultsItem.ITEM_TYPE, OnEditSimulationResults);
        Editors.Register(CharacterizationItem.ITEM_TYPE, OnEditCharacterizationItem);
        Editors.Register(PowerProfileItem.ITEM_TYPE, OnEditPowerProfileItem);
        Editors.Register(ThermalPolicyItem.ITEM_TYPE, OnEditThermalPolicyItem);
        Editors.Register(PowerEnvelopeFolder.ITEM_TYPE, OnEditPowerEnvelopeFolder);
        Editors.Register(PowerEnvelopeResultFolder.ITEM_TYPE, OnEditPowerEnvelopeResults);

        // Context-menu entries are added per request, each time the workspace prepares its menu.
        WorkspaceMenu.PrepareMenu += OnShowWorkspaceMenu;
    }

    /// <summary>
    /// Resolves the project selector and lets it create a project. The null check covers a locator
    /// that returns null, or an instance that does not implement the interface.
    /// </summary>
    private void OnNewThermalProject()
    {
        var picker = PrismServiceLocator.GetInstance<Intel.NORLAVEX.TTC.Interfaces.DocumentModel.IThermalProjectSelector>() as Intel.NORLAVEX.TTC.Interfaces.DocumentModel.IThermalProjectSelector;
        if (null == picker)
            return;

        picker.CreateProject();
    }

    /// <summary>
    /// Writes an empty TransientCharacterization to Characterization.xml in the project's base
    /// directory before assigning it as the platform, so the file exists on disk before the project
    /// refers to it.
    /// </summary>
    private void OnNewCharacterization(Intel.NORLAVEX.TTC.Interfaces.DocumentModel.IThermalProject proj)
    {
        var targ_file = Path.Combine(proj.BaseDirectory, "Characterization.xml");

        var characterization = new TransientCharacterization()
        {
            Source = new FileSource(targ_file)
        };
        
        //Provide the data to the ConfigFile in order to write to disk.
        characterization.SaveModelInstance(new ConfigFile() { Location = targ_file }, false);

        proj.Platform = characterization;

        // An editor opens only when the project exposes a Characterization item after the
        // assignment.
        if (proj.Characterization != null)
            Editors.OpenEditor(proj.Characterization);
    }

    /// <summary>
    /// Factory for simulation folders. The folder must belong to a thermal project, because both
    /// catalogs are scoped to that project. It builds a MainViewModel over the folder's simulation,
    /// fills the power profile and policy catalogs from the project and the imported libraries,
    /// picks a default engine, and wires the commands and events back into this module.
    /// </summary>
    protected FrameworkElement OnEditSimulationFolder(IWorkspaceItem item)
    {
        var folder = item as SimulationFolder;
        if (folder == null)
            return null;

        var proj = folder.Owner<IThermalProject>();
        if (proj == null)
            return null;

        var viewmodel = new MainViewModel(folder.Simulation) { TaskMgr = this.TaskMgr };

        // Refresh runs immediately, so both lists are filled before the view binds to them.
        viewmodel.PowerProfiles = new CatalogViewModel(PowerProfileItem.ITEM_TYPE.Name, ConfigSettings.PowerProfileFolderName) { Project = proj, Libraries = this.Libraries };
        viewmodel.PowerProfiles.Refresh();

        viewmodel.Policies = new CatalogViewModel(ThermalPolicyItem.ITEM_TYPE.Name, ConfigSettings.ThermalManagementPolicyFolderName) { Project = proj, Libraries = this.Libraries };
        viewmodel.Policies.Refresh();

        using (new WaitCursor())
        {
            viewmodel.Load();
            // If no engine has this exact name, FirstOrDefault leaves SelectedEngine null.
            viewmodel.SelectedEngine = viewmodel.Engines.FirstOrDefault(x => x.Name == "Thermal Resistance V2");
            // The handler captures this folder and this view model, so results are saved into the
            // folder whose page produced them. Each call of the factory attaches its own handler
            // to its own view model.
            viewmodel.CalculatedResultsReady += (sender, args) => OnCalculatedResultsReady(folder, viewmodel);

            viewmodel.PolicyEditCommand = new DelegateCommand(() => OnEditPolicyRequested(proj, viewmodel), () => true);
            viewmodel.ProfileEditCommand = new DelegateCommand(() => OnEditProfileRequested(proj, viewmodel), () => true);
            // Creates a profile in the project's Power Profiles folder and opens its editor, then
            // clears the selected profile source.
            viewmodel.NewProfileCommand = new DelegateCommand(() => { CreatePowerProfileItem(proj); viewmodel.SelectedProfileSource = null; }, () => true);

            // Without a characterization, the view model keeps its own default selection.
            if (proj.Characterization != null)
                viewmodel.SelectedCharacterization = proj.Characterization.CharacterizationFile;

            // Only a change to the selected power profile or policy flags the folder as modified.
            // Other property changes leave the folder's Modified flag untouched.
            viewmodel.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == "SelectedPowerProfile" || args.PropertyName == "SelectedThermalManagementPolicy")
                    folder.Modified = true;
            };
        }

        // The view is built under its own wait cursor, after the view model is fully configured.
        using (new WaitCursor())
        {
            var view = new MainView(viewmodel);
            view.SetPageTitle("Platform " + folder.Name);
            return view;
        }
    }

    /// <summary>
    /// Looks the selected profile up in the workspace by full path. If it is not there, for example
    /// because it comes from a library catalog, the file is copied into the project's profile
    /// definition folder. The selection is then pointed at the copy, so the editor and later runs
    /// use the project's file. A copy failure is shown, and nothing opens.
    /// </summary>
    private void OnEditProfileRequested(Intel.NORLAVEX.TTC.Interfaces.DocumentModel.IThermalProject proj, MainViewModel model)
    {
        var src = model.SelectedProfileSource == null ? null : model.SelectedProfileSource.Source;
        if (src == null)
            return;

        var profile = Workspace.FindItem<PowerProfileItem>(src.FullPath);
        if (profile == null)
        {
            try
            {
                profile = AddProjectFile(proj, src.FullPath, ConfigSettings.PowerProfileDefinitionFolderName, PowerProfileItem.ITEM_TYPE) as PowerProfileItem;
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            if (profile != null)
                model.SelectedProfileSource = new CatalogItemViewModel(new FileSource(profile.FullPath));
        }

        if (profile != null)
        {
            Editors.OpenEditor(profile);
        }
    }

    private void OnEditPolicyRequested(IThermalProject proj, MainViewModel model)
    {
        var src = model.SelectedPolicy == null ? null : model.SelectedPolicy.Source;
        if (src == null)
            return;

        // A source whose path is the literal "None" stands for no policy, so there is nothing to
        // open.
        if (src.FullPath == "None")
            return;

        // The same lookup-or-copy sequence as OnEditProfileRequested, with the project's policy
        // folder as the target.
        var policy = Workspace.FindItem<ThermalPolicyItem>(src.FullPath);
        if (policy == null)
        {
            try
            {
                policy = AddProjectFile(proj, src.FullPath, ConfigSettings.ThermalManagementPolicyFolderName, ThermalPolicyItem.ITEM_TYPE) as ThermalPolicyItem;
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            if (policy != null)
                model.SelectedPolicy = new CatalogItemViewModel(new FileSource(policy.FullPath));
        }

        if (policy != null)
        {
            Editors.OpenEditor(policy);
        }
    }

    /// <summary>
    /// Factory for simulation results. The title uses the parent's name, or a generic text when the
    /// item has no parent, such as the item built by OnOpenCalculatedResults, which is never added
    /// to a folder.
    /// </summary>
    private FrameworkElement OnEditSimulationResults(IWorkspaceItem obj)
    {
        var item = obj as SimulationResultsItem;
        if (null == item)
            return null;

        var parent = item.Parent;

        using (new WaitCursor())
        {
            var view = new ResultsView(new ResultsViewModel() { MainCalculatedResults = item.Results });
            view.SetPageTitle(parent != null ? parent.Name + " Results" : "Simulation Results");
            return view;
        }
    }

    /// <summary>
    /// Factory for power profile items. The project is optional here: without one, or without a
    /// characterization, the view model's default selection stays. The definition file is read
    /// last, after Load and after the characterization has been chosen.
    /// </summary>
    private FrameworkElement OnEditPowerProfileItem(IWorkspaceItem arg)
    {
        var item = arg as PowerProfileItem;
        if (item == null)
            return null;

        var proj = item.Owner<Intel.NORLAVEX.TTC.Interfaces.DocumentModel.IThermalProject>();

        using (new WaitCursor())
        {
            var model = new PowerProfileEditorViewModel()
            {
                Filepath = item.FullPath,
                ProfileName = item.Name,
                ShowCharacterization = false,
            };
            model.Load();

            if (proj != null && proj.Characterization != null)
                model.SelectedCharacterization = proj.Characterization.CharacterizationFile;

            model.LoadDefinition(item.FullPath);

            var view = new Intel.NORLAVEX.TTC.Views.PowerProfile.PowerProfileEditorView(model);
            // The page title is bound to the view model's Title property instead of being fixed
            // text.
            view.SetPageTitle(model, "Title");
            return view;
        }
    }

    /// <summary>
    /// Factory for policy items. It reads the file and chooses the editor by the interface the
    /// loaded policy implements. Both branches read proj.Platform, so the item has to sit inside a
    /// thermal project. A policy that implements neither interface makes the factory throw.
    /// </summary>
    private FrameworkElement OnEditThermalPolicyItem(IWorkspaceItem arg)
    {
        var item = arg as ThermalPolicyItem;
        if (item == null)
            return null;

        var proj = item.Owner<Intel.NORLAVEX.TTC.Interfaces.DocumentModel.IThermalProject>();

        using (new WaitCursor())
        {
            var policy = new ConfigFile(new FileSource(item.FullPath)).GetThermalManagementPolicy();
            if (policy is IAndroidThermalPolicy)
            {
                // The as cast gives null when the object implements the interface but is not this
                // concrete class.
                var p = policy as ThermalManagementPolicy;

                var viewmodel = new Intel.NORLAVEX.TTC.ViewModels.ThermalManagement.ThermalPolicyEditorViewModel(p) { FileName = item.FullPath, Characterization = proj.Platform };
                var view = new Intel.NORLAVEX.TTC.Views.ThermalManagement.ThermalPolicyEditorView(viewmodel) { IsReadOnly = false };
                view.SetPageTitle(viewmodel, "Title");
                return view;
            }
            else if (policy is IDPTFThermalPolicy)
            {
                var p = policy as DPTFThermalPolicy;

                var viewmodel = new DPTFPolicyViewModel(p) { FileName = item.FullPath, Characterization = proj.Platform, MessageBoxService=ServiceLocator.Get<IMessageBoxService>() };
                var view = new DPTFPolicyView(viewmodel);
                view.SetPageTitle(viewmodel, "Title");
                return view;
            }
            else throw new Exception("Type of thermal policy not found in xml file");
        }
    }

    /// <summary>
    /// Factory for power envelope folders. It returns null, and no page opens, unless the owning
    /// project has a characterization. The settings live in Settings.xml in the folder's base
    /// directory and are read against that characterization.
    /// </summary>
    FrameworkElement OnEditPowerEnvelopeFolder(IWorkspaceItem arg)
    {
        var item = arg as PowerEnvelopeFolder;
        if (item == null)
            return null;

        var proj = item.Owner<Intel.NORLAVEX.TTC.Interfaces.DocumentModel.IThermalProject>();
        if (proj == null || proj.Characterization == null)
            return null;

        var characterizationFile = proj.Characterization.CharacterizationFile;

        FrameworkElement view;
        using (new WaitCursor())
        {
            var settings_file = Path.Combine(item.BaseDirectory, "Settings.xml");
            var settings = PowerEnvelopeSettings.FromXml(characterizationFile.GetCharacterization(), settings_file);
            var vm = new PowerEnvelopeSetupViewModel(characterizationFile, settings)
            {
                TaskMgr = this.TaskMgr,
                FileName = settings_file,
                SelectedCharacterization = proj.Characterization.CharacterizationFile,
            };

            // Captures this folder and view model, so the results land under the folder that ran
            // the calculation.
            vm.PowerEnvelopeResultsReady += (sender, args) => OnPowerEnvelopeResultsReady(item, vm);

            // Building the view model counts as a change, so the flag is cleared here to start the
            // page clean.
            vm.ClearHasChanges();
            view = new PowerEnvelopeSetupView(vm);
            // The title combines the item's Name and the view model's HasChanges through
            // TitleConverter, so it updates when the folder is renamed or edits are pending.
            var multibinding = new MultiBinding() { Converter = new TitleConverter() };
            multibinding.Bindings.Add(new Binding { Source = item, Path = new PropertyPath("Name"), Mode = BindingMode.OneWay });
            multibinding.Bindings.Add(new Binding { Source = vm, Path = new PropertyPath("HasChanges"), Mode = BindingMode.OneWay });

            view.SetPageTitle(multibinding);
        }
        return view;
    }

    /// <summary>
    /// Called when a power envelope calculation has saved its results: the folder's results item
    /// is created on the first run, and its page opens, or shows the new results when open.
    /// </summary>
    private void OnPowerEnvelopeResultsReady(PowerEnvelopeFolder folder, PowerEnvelopeSetupViewModel model)
    {
        var item = folder.Results;
        if (item == null)
        {
            // On the first run, the results folder is created at the view model's ResultsFolder
            // path and attached to the power envelope folder.
            item = new PowerEnvelopeResultFolder { Name = PowerEnvelopeSetupViewModel.RESULTS_FOLDER_NAME, FullPath = model.ResultsFolder };
            folder.AddChild(item);
        }

        // An open results page is reused: it receives the new results and is brought forward.
        // Otherwise OpenEditor runs OnEditPowerEnvelopeResults, which reads the results from disk.
        var editor = Editors.GetEditor(item) as PowerEnvelopeResultsView;
        if (editor != null)
        {
            editor.PowerEnvelopeResultsViewModel.Results = model.Results;
            Shell.PageContainer.ShowPage(editor);
        }
        else
        {
            Editors.OpenEditor(item);
        }
    }

    /// <summary>
    /// Factory for power envelope result folders. It reads PowerEnvelopeResults.xml under the
    /// folder's path. An InvalidDataException is reported and opens no page, while any other
    /// exception propagates.
    /// </summary>
    private FrameworkElement OnEditPowerEnvelopeResults(IWorkspaceItem arg)
    {
        var item = arg as PowerEnvelopeResultFolder;
        if (item == null)
            return null;

        PowerEnvelopeResults results = null;
        try
        {
             results = PowerEnvelopeResults.Load(Path.Combine(item.FullPath, "PowerEnvelopeResults.xml"));
        }
        catch (InvalidDataException e)
        {
            ServiceLocator.Get<IMessageBoxService>().ShowError("Problem loading results", e.Message, e);
            return null;
        }

        var view = new PowerEnvelopeResultsView();
        // The results come first, so the page's menus start with the export available.
        var vm = new PowerEnvelopeResultsViewModel();
        vm.Results = results;

        view.PowerEnvelopeResultsViewModel = vm;

        // The title reads item.Parent, so this factory expects the results folder to be attached
        // to its power envelope folder.
        view.SetPageTitle(item.Parent.Name + " Results");

        return view;
    }

    /// <summary>
    /// Adds entries only when exactly one item is selected. Folders and project nodes get the Add
    /// entries, characterization items get special actions, and every other type is left as it is.
    /// </summary>
    private void OnShowWorkspaceMenu(PrepareWorkspaceMenuArgs args)
    {
        // A null selection counts as zero items, so it adds nothing.
        int count = args.SelectedItems == null ? 0 : args.SelectedItems.Count();
        if (count != 1)
            return;

        var item = args.SelectedItems.First();
        if (item.ItemType == PredefinedTypes.FOLDER || item.ItemType == IThermalProjectType.ITEM_TYPE)
        {
            PrepareWorkspaceFolderMenu(item, args);
            return;
        }
        else if (item.ItemType == CharacterizationItem.ITEM_TYPE)
        {
            PrepareCharacterizationItemMenu(item, args);
            return;
        }
    }

    /// <summary>
    /// The result is compared with parent itself below, so when the menu opens on a project node,
    /// that node can be its own owner here. Items outside any thermal project get no entries.
    /// </summary>
    private void PrepareWorkspaceFolderMenu(IWorkspaceItem parent, PrepareWorkspaceMenuArgs args)
    {
        var proj = parent.Owner<Intel.NORLAVEX.TTC.Interfaces.DocumentModel.IThermalProject>(true);
        if (proj == null)
            return;

        var controls = new System.Collections.Generic.List<Control>();
        // The characterization entry appears only on the project node itself, and only while the
        // project has none.
        if (parent == proj && proj.Characterization == null)
            controls.Add(new MenuItem
            {
                Header = "Platform Characterization",
                Icon = WPFUtils.GetImage("/Common;component/Images/16x16/characterization-file.png"),
                Command = NewCharacterizationCommand,
                CommandParameter = proj,
            });

        // The remaining entries need a characterization and stay disabled until one exists. Each
        // one passes the clicked node as the folder that will hold the new item.
        controls.Add(new MenuItem
            {
                Header = "Platform Simulation",
                Icon = WPFUtils.GetImage("/Common;component/Images/16x16/applications-other.png"),
                Command = NewThermalSimulationCommand,
                CommandParameter = parent,
                IsEnabled = proj.Characterization != null,
            });

        controls.Add(new MenuItem
            {
                Header = "Power Profile",
                Icon = WPFUtils.GetImage("/Common;component/Images/16x16/power-profile.png"),
                Command = NewPowerProfileCommand,
                CommandParameter = parent,
                IsEnabled = proj.Characterization != null,
            });

        controls.Add(new MenuItem
            {
                Header = "Thermal Management Policy",
                Icon = WPFUtils.GetImage("/Common;component/Images/16x16/thermal-policy.png"),
                Command = NewThermalPolicyCommand,
                CommandParameter = parent,
                IsEnabled = proj.Characterization != null,
            });

        controls.Add(new MenuItem
            {
                Header = "Power Envelope Analysis",
                Icon = WPFUtils.GetImage("/Common;component/Images/16x16/power-envelope.png"),
                Command = NewPowerEnvelopeCommand,
                CommandParameter = parent,
                IsEnabled = proj.Characterization != null,
            });

        // Places the list in the ADD region, using 1000 as the ordering weight.
        args.AddMenu(WorkspaceMenuRegions.ADD, controls, 1000);
    }

    /// <summary>
    /// Offers one action, chosen by where the characterization file lives. A file inside the
    /// project's directory can be exported to the User library. A file elsewhere, such as a library
    /// file, can be copied into the project to be edited there. The commands are built each time
    /// the menu opens.
    /// </summary>
    private void PrepareCharacterizationItemMenu(IWorkspaceItem item, PrepareWorkspaceMenuArgs args)
    {
        var charItem = item as CharacterizationItem;
        if (charItem == null)
            return;

        var proj = item.Owner<Intel.NORLAVEX.TTC.Interfaces.DocumentModel.IThermalProject>();
        if (proj == null)
            return;

        var controls = new System.Collections.Generic.List<Control>();

        if (FileUtilities.IsInSubDirectory(charItem.CharacterizationFile.Source.FullPath, proj.BaseDirectory))
        {
            controls.Add(new MenuItem
            {
                Header = "Export to User Library",
                Icon = WPFUtils.GetImage("/Common;component/Images/16x16/document-export.png"),
                Command = new DelegateCommand<CharacterizationItem>(CopyCharacterizationToLibrary),
                CommandParameter = charItem,
            });
        }
        else
        {
            controls.Add(new MenuItem
            {
                Header = "Edit Locally",
                Command = new DelegateCommand<CharacterizationItem>(CopyCharacterizationLocally),
                CommandParameter = charItem,
            });
        }

        args.AddMenu(WorkspaceMenuRegions.SPECIAL_ACTIONS, controls);
    }

    private void OnOpenThermalPolicyCommand()
    {
        // The user folder for policies is used only until the dialog has remembered a directory
        // under its key.
        var picker_defualt = FileUtilities.GetUserFolder(ConfigSettings.ThermalManagementPolicyFolderName);
        string path = ShowOpenFileDialog("Open Thermal Management Policy", "Thermal Management Policies|*." + ConfigSettings.ThermalManagementPolicyFileExtension, picker_defualt, "TTCModule.OpenThermalManagementPolicy");
        if (path == null)
            return;

        using (new WaitCursor())
        {
            var config = new ConfigFile() { Location = path };

            var policy = config.GetThermalManagementPolicy();

            // The editor follows the kind of policy in the file, and saves back to it.
            FrameworkElement view;
            // Here the test is on the concrete DPTFThermalPolicy class. Any other result goes to
            // the generic editor through an as cast.
            if (policy is DPTFThermalPolicy)
            {
                view = new DPTFPolicyView(new DPTFPolicyViewModel(policy as DPTFThermalPolicy) { FileName = path, MessageBoxService = ServiceLocator.Get<IMessageBoxService>() });
            }
            else
            {
                var vm = new Intel.NORLAVEX.TTC.ViewModels.ThermalManagement.ThermalPolicyEditorViewModel(policy as ThermalManagementPolicy) { FileName = path };

                view = new Intel.NORLAVEX.TTC.Views.ThermalManagement.ThermalPolicyEditorView(vm);
            }

            // The page opens outside the workspace tree, so Editors has no item for it, and
            // characterization changes never update it.
            ShowNewPage("Thermal Management Policy Editor", view);
        }
    }

    /// <summary>
    /// Creates a simulation folder and opens its editor. A null parent, which comes from the
    /// activity, lets the selector choose a project, and that project becomes the parent. Otherwise
    /// the parent's owning project is used.
    /// </summary>
    private void OnNewThermalSimulation(IFolder parent)
    {
        IThermalProject proj = null;

        if (parent == null)
        {
            var picker = PrismServiceLocator.GetInstance<IThermalProjectSelector>() as IThermalProjectSelector;
            if (null == picker)
                return;

            proj = picker.CreateProject(false);
            parent = proj;
        }
        else
        {
            proj = parent.Owner<IThermalProject>(true);
        }

        if (proj == null)
            return;

        // The new name is made unique against the project, while the folder is created under
        // parent.
        var name = proj.PickNewName("Simulation");

        SimulationFolder item;
        try
        {
            item = SimulationFolder.Create(parent, name) as SimulationFolder;
        }
        catch (Exception)
        {
            MessageBox.Show("Failed to recreate the folder", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }
        Editors.OpenEditor(item);

        Intel.NORLAVEX.Common.TelemetryClass.TelemetryClass.SingleTelemetryObject.RecordTelemetryEvent("Simulate Plateform", 1);
    }

    /// <summary>
    /// Creates a policy of the chosen kind and opens its editor. A null parent is resolved through
    /// the selector first. Cancelling the dialog returns before any folder or item is created.
    /// </summary>
    private void OnNewThermalPolicy(IFolder parent)
    {
        if (parent == null)
        {
            var picker = PrismServiceLocator.GetInstance<IThermalProjectSelector>() as IThermalProjectSelector;
            if (null == picker)
                return;

            parent = picker.CreateProject(false);
            if (null == parent)
                return;

        }

        // The array is built on each call, so every new policy starts from a fresh template
        // instance. The first entry carries a ThermalManagementPolicy and the second a
        // DPTFThermalPolicy.
        var dlg = new ListPickerDlg
        {
            WindowStartupLocation= WindowStartupLocation.CenterOwner,
            Owner = this.Shell as Window,
            ItemsSource=new[] {
                new PolicyPickerType() { Title="DPTF Passive Policy 2", Description="Control to Performance style policy with support for multiple thresholds per sensor.", Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Common;component/Images/48x48/thermal-policy.png", UriKind.Relative)), PolicyTemplate=new ThermalManagementPolicy() },
                new PolicyPickerType() { Title="DPTF Passive Policy 1", Description="Control to Temperature style policy with a single control threshold per sensor", Icon=new System.Windows.Media.Imaging.BitmapImage(new Uri("/Common;component/Images/48x48/thermal-policy.png", UriKind.Relative)), PolicyTemplate=new DPTFThermalPolicy() },
            },
        };
        if (dlg.ShowDialog() != true)
        {
            return;
        }

        // Policies added directly to a project go into its Thermal Management Policies subfolder,
        // which is created when missing. Any other folder receives the policy itself.
        if (parent is IThermalProject)
        {
            try
            {
                var folder = (parent.GetChild("Thermal Management Policies") as IFolder);
                if (folder == null)
                    folder = Folder.Create(parent, "Thermal Management Policies");
                parent = folder;
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
        }

        var policy = (dlg.SelectedItem as PolicyPickerType).PolicyTemplate;

        // The name is made unique within the final folder.
        var item = ThermalPolicyItem.Create(parent, parent.PickNewName("Policy"), policy);
        Editors.OpenEditor(item);

        Intel.NORLAVEX.Common.TelemetryClass.TelemetryClass.SingleTelemetryObject.RecordTelemetryEvent("New Thermal Policy", 1);
    }

    /// <summary>
    /// Like OnNewThermalPolicy without the dialog. The new folder goes directly under parent, and
    /// its name is made unique there.
    /// </summary>
    private void OnNewPowerEnvelope(IFolder parent)
    {
        if (parent == null)
        {
            var picker = PrismServiceLocator.GetInstance<IThermalProjectSelector>() as IThermalProjectSelector;
            if (null == picker)
                return;

            parent = picker.CreateProject(false);

            if (null == parent)
                return;

        }

        var item = PowerEnvelopeFolder.Create(parent, parent.PickNewName("Power Envelope"));
        Editors.OpenEditor(item);

        Intel.NORLAVEX.Common.TelemetryClass.TelemetryClass.SingleTelemetryObject.RecordTelemetryEvent("Thermal Power Envelope Analysis", 1);
    }

    /// <summary>
    /// Both paths end by opening the project's characterization editor and recording a telemetry
    /// event whose name depends on the path taken.
    /// </summary>
    private void OnOpenPlatformEditor(bool? obj)
    {
        Intel.NORLAVEX.TTC.Interfaces.DocumentModel.IThermalProject proj = null;
        var statname = string.Empty;

        // is creating new platform
        if (obj.HasValue && obj.Value)
        {
            statname = "New Plateform Thermal Simulation";
            // The new project gets a name made unique within the workspace, and a blank
            // characterization file is written the same way as in OnNewCharacterization.
            proj = ThermalProject.Create(Workspace, Workspace.PickNewName("New Platform"));

            var targ_file = Path.Combine(proj.BaseDirectory, "Characterization.xml");

            var characterization = new TransientCharacterization()
            {
                Source = new FileSource(targ_file)
            };

            //Provide the data to the ConfigFile in order to write to disk.
            characterization.SaveModelInstance(new ConfigFile() { Location = targ_file }, false);

            proj.Platform = characterization;
        }
        // is editing platform
        else
        {
             statname = "Edit Plateform Thermal Simulation";

             var picker = PrismServiceLocator.GetInstance<IThermalProjectSelector>() as IThermalProjectSelector;
            if (null == picker)
                return;

            // Editing reuses the selector, which returns the chosen project, or null when there is
            // none.
            proj = picker.CreateProject(false);

            if (proj == null)
                return;
        }

        Editors.OpenEditor(proj.Characterization);

        Intel.NORLAVEX.Common.TelemetryClass.TelemetryClass.SingleTelemetryObject.RecordTelemetryEvent(statname, 1);

    }

    private void OnOpenCharacterization()
    {

        // Starts in the user's Personal folder until a directory has been remembered under the
        // default key derived from the caption.
        string path = ShowOpenFileDialog("Open Characterization",
                "Characterization Files|*." + ConfigSettings.CharacterizationFileExtension,
                System.Environment.GetFolderPath(Environment.SpecialFolder.Personal));
        if (path == null)
            return;

        // The source tells whether the file belongs to a library, which opens it read-only.
        var file = new ConfigFile(LibraryPathResolver.GetLibraryItem(path));
        // The item is built on the spot and never added to the workspace, so
        // OnCharacterizationSaved finds no project for it and renames nothing.
        ICharacterizationItem item = new CharacterizationItem() { CharacterizationFile = file };
        Editors.OpenEditor(item);
    }
    /// <summary>
    /// Factory for characterization items. The editor opens read-only when the file's source names
    /// a library. Saving is routed to OnCharacterizationSaved, and the title is bound to the view
    /// model's EditorTitle.
    /// </summary>
    private FrameworkElement OnEditCharacterizationItem(IWorkspaceItem item)
    {
        var cha_item = item as ICharacterizationItem;
        using (new WaitCursor())
        {
            PlatformEditorView _form;

            ConfigFile cjConfigFile = null;
            if (cha_item != null)
                cjConfigFile = cha_item.CharacterizationFile;
            var vm = new PlatformEditorViewModel(cjConfigFile);
            _form = new PlatformEditorView(vm);
            _form.DocumentSaved += OnCharacterizationSaved;
            _form.IsReadOnly = !string.IsNullOrEmpty(cjConfigFile.Source.Library);
            _form.SetPageTitle(vm,"EditorTitle");
            return _form;
        }
    }

    /// <summary>
    /// After a save, renames the owning project after the platform's name, trimmed. Nothing happens
    /// when the name is empty, is not a valid file name, or is already used by a workspace child.
    /// That includes the project itself, so saving without changing the name does not rename
    /// anything. For example, "  Board A " becomes "Board A".
    /// </summary>
    private void OnCharacterizationSaved(object sender)
    {
        var vm = sender as PlatformEditorView;

        if (vm == null)
            return;

        var edited_item1 = Editors.GetItem(vm);
        if (null == edited_item1)
            return;
        var proj = edited_item1.Owner<IThermalProject>();
        if (null == proj)
            return;

        var platform_name = vm.PlatformEditorViewModel.Characterization.Information.Name.Trim();
        if (String.IsNullOrEmpty(platform_name))
            return;

        if (!FileUtilities.IsValidFileName(platform_name))
            return;

        // Only direct children of the workspace are compared. The comparison uses string equality,
        // so it is case-sensitive.
        if (Workspace.Children.FirstOrDefault(i => i.Name == platform_name) != null)
            return;

        try
        {
            proj.Rename(platform_name);
        }
        catch (Exception exception)
        {
            MessageBox.Show(exception.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    /// <summary>
    /// Opens saved power envelope results as a standalone page. An InvalidDataException is
    /// reported, and the page still opens with whatever results holds. Any other exception is
    /// reported and stops here.
    /// </summary>
    private void OnOpenPowerEnvelopeResults()
    {
        var picker_defualt = FileUtilities.GetUserFolder(ConfigSettings.PowerEnvelopeCalculatorSessionFolderName);
        string path = ShowOpenFileDialog("Open Existing Power Envelope Results", "Result Files|*." + ConfigSettings.PowerEnvelopeResultsFileExtension, picker_defualt);
        if (path == null)
            return;

        PowerEnvelopeResults results = null;
        try
        {
            results = PowerEnvelopeResults.Load(path);
        }
        catch (InvalidDataException e)
        {
            ServiceLocator.Get<IMessageBoxService>().ShowError("Problem loading results", e.Message, e);
        }
        catch (Exception e)
        {
            ServiceLocator.Get<IMessageBoxService>().ShowError("Unable to load results", e.Message, e);
            return;
        }

        var view = new PowerEnvelopeResultsView();
        var vm = new PowerEnvelopeResultsViewModel();
        vm.Results = results;
        view.PowerEnvelopeResultsViewModel = vm;

        ShowNewPage("Power Envelope Results", view);
    }

    /// <summary>
    /// Copies a file into a folder of the project and adds it to that folder as a workspace item.
    /// </summary>
    private IWorkspaceItem AddProjectFile(Intel.NORLAVEX.TTC.Interfaces.DocumentModel.IThermalProject proj, string file, string proj_dir,
        ItemType type)
    {
        // The target folder is looked up by name directly under the project and created when
        // absent.
        var target_project_item = proj.Children.FirstOrDefault(x => x.ItemType == PredefinedTypes.FOLDER && x.Name == proj_dir);
        var target_project = (target_project_item as Folder);
        if (target_project == null)
             target_project = Folder.Create(proj, proj_dir) as Folder;

        // The base name is made unique inside the target folder, then the source's extension is
        // added back.
        var filename = target_project.PickNewName(Path.GetFileNameWithoutExtension(file));
        filename += Path.GetExtension(file);
        var filepath = Path.Combine(target_project.BaseDirectory, filename);
        // The copy is skipped only when the source already is the target path. Otherwise an
        // existing file at that path is overwritten.
        if (filepath != file)
            File.Copy(file, filepath, true);

        // Exceptions from the copy or from creating the item reach the caller, which shows them.
        var item = IWorkspaceItemFactory.CreateItem(type);
        if (item == null)
                throw new Exception("Failed to create item of type " + type.Name);
        item.FullPath = filepath;
        item.Name = Path.GetFileNameWithoutExtension(filepath);
        target_project.AddChild(item);

        return item;
    }

    /// <summary>
    /// Profiles added directly to a project go into its Power Profiles subfolder, which is created
    /// when missing. Returns null without creating anything if that folder cannot be made.
    /// Otherwise the new item is opened in its editor and returned.
    /// </summary>
    PowerProfileItem CreatePowerProfileItem(IFolder parent)
    {
        if (parent is IThermalProject)
        {
            try
            {
                var folder = (parent.GetChild("Power Profiles") as IFolder);
                if (folder == null)
                    folder = Folder.Create(parent, "Power Profiles");
                parent = folder;
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
        }

        var item = PowerProfileItem.Create(parent, parent.PickNewName("Power Profile"));
        Editors.OpenEditor(item);
        return item;
    }

    /// <summary>
    /// Creates a new tab page for a given view.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="view">The view.</param>
    private void ShowNewPage(string name, FrameworkElement view)
    {
        // Without a page container, the view is dropped without any message.
        var container = Shell.PageContainer;
        if (container != null)
        {
            view.SetPageTitle(name);
            container.AddPage(view);
        }
    }

    /// <summary>
    /// Handle the Open Calculated Results command.
    /// </summary>
    private void OnOpenCalculatedResults()
    {
        // Opens a saved simulation result. Loading runs under a wait cursor. An
        // InvalidDataException is reported and the page still opens with the partly loaded object,
        // while other exceptions are reported and stop here.
        var picker_defualt = FileUtilities.GetUserFolder(ConfigSettings.ResultsFolderName);
        string path = ShowOpenFileDialog("Open Existing Results", "Result Files|*." + ConfigSettings.ResultsFileExtension, picker_defualt);
        if (path == null)
            return;

        Intel.NORLAVEX.TTC.Models.Results.CalculatedResults results = new Intel.NORLAVEX.TTC.Models.Results.CalculatedResults();
        try
        {
            using (new WaitCursor())
            {
                results.Load(path);
            }
        }
        catch (InvalidDataException e)
        {
            ServiceLocator.Get<IMessageBoxService>().ShowError("Problem loading results", e.Message, e);
        }
        catch (Exception e)
        {
            ServiceLocator.Get<IMessageBoxService>().ShowError("Unable to load results", e.Message, e);
            return;
        }

        // The item is not added to the workspace. OnEditSimulationResults therefore titles its
        // page with the generic text.
        var item = new SimulationResultsItem() { Results = results };
        Editors.OpenEditor(item);
    }

    /// <summary>
    /// Called when when a calculated result is ready.
    /// </summary>
    /// <param name="sim_folder">The sim folder.</param>
    /// <param name="model">The model.</param>
    private void OnCalculatedResultsReady(SimulationFolder sim_folder, MainViewModel model)
    {
        // Saves the new results as Results.csv inside the simulation folder. A save failure is
        // reported, but the results are still shown from memory.
        var results = model.CalculatedResults;
        results.FolderPath = sim_folder.FullPath;
        results.FileName = "Results.csv";

        try
        {
            results.Save();
        }
        catch
        {
            MessageBox.Show("Saving results failed", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
                
        var item = sim_folder.SimulationResults;

        // The chained assignment attaches a new Results item to the folder the first time results
        // arrive and keeps the same reference for the lines below.
        if (item == null)
            sim_folder.SimulationResults = item = new SimulationResultsItem { Name = "Results" };

        item.Results = results;

        // An open results page is refreshed in place and brought forward. Otherwise a new page is
        // opened for the item.
        var editor = Editors.GetEditor(item) as ResultsView;
        if (editor != null)
        {
            editor.Update(new ResultsViewModel { MainCalculatedResults = results });
            Shell.PageContainer.ShowPage(editor);
        }
        else
        {
            Editors.OpenEditor(item);
        }
    }

    /// <summary>
    /// Called when [workspace item modified].
    /// </summary>
    /// <param name="item">The item.</param>
    /// <param name="e">The <see cref="Intel.NORLAVEX.Framework.DocumentModel.WorkspaceItemEventArgs"/> instance containing the event data.</param>
    private void OnWorkspaceItemModified(IWorkspaceItem item, WorkspaceItemEventArgs e)
    {
        // Only characterization items matter here. Their owner must be the concrete ThermalProject
        // class, and other owners are ignored.
        if (item.ItemType != CharacterizationItem.ITEM_TYPE)
            return;

        var proj = item.Owner<ThermalProject>();
        if (proj == null)
            return;

        using (new WaitCursor())
        {
            // Rereads the characterization from disk before the open pages receive it.
            proj.Characterization.Reload();
            OnThermalCharacterizationModified(proj);
        }
    }

    /// <summary>
    /// Updates every open page whose item belongs to this project, choosing by the page's exact
    /// runtime type, so subclasses of these views are skipped. Pages with no workspace item, such
    /// as those from ShowNewPage, are not touched.
    /// </summary>
    private void OnThermalCharacterizationModified(IThermalProject proj)
    {
        foreach (var page in Shell.PageContainer.Pages)
        {
            var item = Editors.GetItem(page);
            if (item != null && item.Owner<IThermalProject>(true) == proj)
            {
                if (page.GetType() == typeof(MainView))
                {
                    var view = page as MainView;
                    var viewmodel = view.ViewModel as MainViewModel;
                    viewmodel.SelectedCharacterization = proj.Characterization.CharacterizationFile;
                }
                else if (page.GetType() == typeof(Intel.NORLAVEX.TTC.Views.PowerProfile.PowerProfileEditorView))
                {
                    var view = page as Intel.NORLAVEX.TTC.Views.PowerProfile.PowerProfileEditorView;
                    var m = view.PowerProfileEditorViewModel;
                    // Setting the characterization marks the profile as changed. The flag is
                    // cleared again only if it was clean before, so real unsaved edits stay
                    // flagged.
                    bool hasChanges = m.HasChanges;
                    m.SelectedCharacterization = proj.Characterization.CharacterizationFile;
                    if (!hasChanges)
                        m.ClearHasChanges();
                }
                else if (page.GetType() == typeof(Intel.NORLAVEX.TTC.Views.ThermalManagement.ThermalPolicyEditorView))
                {
                    var view = page as Intel.NORLAVEX.TTC.Views.ThermalManagement.ThermalPolicyEditorView;
                    // Policy editors take the characterization object itself, not the file.
                    view.ViewModel.UpdateCharacterization(proj.Characterization.CharacterizationFile.GetCharacterization());
                }
                else if (page.GetType() == typeof(Intel.NORLAVEX.TTC.Views.ThermalManagement.DPTF.DPTFPolicyView))
                {
                    var view = page as Intel.NORLAVEX.TTC.Views.ThermalManagement.DPTF.DPTFPolicyView;
                    view.ViewModel.UpdateCharacterization(proj.Characterization.CharacterizationFile.GetCharacterization());
                }
                else if (page.GetType() == typeof(Intel.NORLAVEX.TTC.Views.PowerEnvelope.PowerEnvelopeSetupView))
                {
                    var view = page as Intel.NORLAVEX.TTC.Views.PowerEnvelope.PowerEnvelopeSetupView;
                    var m = view.ViewModel as Intel.NORLAVEX.TTC.ViewModels.PowerEnvelope.PowerEnvelopeSetupViewModel;
                    // The power envelope view model lets HasChanges be set, so the earlier value
                    // is simply restored.
                    bool hasChanges = m.HasChanges;
                    m.SelectedCharacterization = proj.Characterization.CharacterizationFile;
                    m.HasChanges = hasChanges;
                }
            }
        }
    }

    /// <summary>
    /// Pushes a recomposed library list into open simulation pages. Only each page's policy catalog
    /// receives the new list, and it is refreshed afterwards.
    /// </summary>
    private void OnLibrariesModified()
    {
        if (Shell == null || Shell.PageContainer == null || Editors == null)
            return;

        foreach (var page in Shell.PageContainer.Pages)
        {
            var item = Editors.GetItem(page);
            if (item == null)
                continue;

            if (page.GetType() == typeof(MainView))
            {
                var view = page as MainView;
                var viewmodel = view.ViewModel as MainViewModel;

                viewmodel.Policies.Libraries = Libraries;
                viewmodel.RefreshPolicies();
            }
        }
    }

    /// <summary>
    /// Each library rescans its own content. The command does not update the open pages.
    /// </summary>
    private void OnRefreshLibraries()
    {
        foreach (var lib in Libraries)
            lib.Refresh();
    }

    /// <summary>
    /// Copies the characterization file into the project as Characterization.xml, overwriting any
    /// existing one, and copies its front and back layout images that exist into an Images folder
    /// beside it. If any step fails, the error is shown and the item keeps pointing at the original
    /// file.
    /// </summary>
    private void CopyCharacterizationLocally(CharacterizationItem obj)
    {
        var proj = obj.Owner<ThermalProject>();
        if (proj == null)
            return;

        var folder = proj.BaseDirectory;
        var from_path = obj.CharacterizationFile.Source.FullPath;
        var to_path = Path.Combine(folder, "Characterization.xml");
        var thermal_char = obj.CharacterizationFile.GetCharacterization();
        

        // The image names are read from the model before copying, because they are resolved
        // relative to the source file's Images folder.
        var aux_files = new string[] { thermal_char.FrontLayoutImageName, thermal_char.BackLayoutImageName };

        try
        {
            File.Copy(from_path, to_path, true);

            Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(to_path), "Images"));
            foreach (var file in aux_files)
            {
                var from_img_path = Path.Combine(Path.GetDirectoryName(from_path), "Images", file);
                var to_img_path = Path.Combine(Path.GetDirectoryName(to_path), "Images", file);
                if (File.Exists(from_img_path))
                    File.Copy(from_img_path, to_img_path, true);
            }
        }
        catch (Exception exception)
        {
            MessageBox.Show(exception.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        // Points the item at the local copy and marks the project modified. An open editor reloads
        // from the copy and becomes editable, and otherwise an editor is opened.
        obj.CharacterizationFile = new ConfigFile(new FileSource(to_path));
        proj.Modified = true;

        var editor = Editors.GetEditor(obj) as PlatformEditorView;
        if (editor != null)
        {
            editor.PlatformEditorViewModel.LoadCharacterization(obj.CharacterizationFile.Source.FullPath);
            editor.IsReadOnly = false;
        }
        else
        {
            Editors.OpenEditor(obj);
        }
    }

    /// <summary>
    /// Exports the characterization to the library named "User". The file is named after the owning
    /// project, or "Characterization" when there is none, with the characterization extension, and
    /// is placed in a Characterizations folder with its images under Images.
    /// </summary>
    private void CopyCharacterizationToLibrary(CharacterizationItem obj)
    {
        var sel = Libraries.FirstOrDefault(x => x.Name == "User");
        if (sel == null)
        {
            ServiceLocator.Get<IMessageBoxService>().ShowError("Error", "Missing User library definition.", (string)null);
            return;
        }

        var thermal_char = obj.CharacterizationFile.GetCharacterization();
        var char_name = "Characterization." + ConfigSettings.CharacterizationFileExtension;
       
        var proj = obj.Owner<IThermalProject>();
        if (proj != null)
            char_name = proj.Name + "." + ConfigSettings.CharacterizationFileExtension;

        var char_folder = Path.Combine(sel.Directory, "Characterizations");

        var from_path = obj.CharacterizationFile.Source.FullPath;
        var to_path = Path.Combine(char_folder, char_name);

        // Three source and target pairs: the characterization file and its two layout images. The
        // images are resolved from the Images folder beside the source file.
        var files = new[]{
            new { From = from_path, To = to_path },
            new { From = Path.Combine(Path.GetDirectoryName(from_path), "Images", thermal_char.FrontLayoutImageName ), To = Path.Combine(char_folder, "Images", thermal_char.FrontLayoutImageName) },
            new { From = Path.Combine(Path.GetDirectoryName(from_path), "Images", thermal_char.BackLayoutImageName ), To = Path.Combine(char_folder, "Images", thermal_char.BackLayoutImageName) },
        };

        // If a target file already exists the user is asked once per file; Cancel aborts the whole
        // export before any directory is created or file copied, and No keeps that file as it is.
        var kept = new List<string>();
        foreach (var file in files)
            if (File.Exists(file.To))
            {
                var result = MessageBox.Show(file.To + " exists.\nOverwrite?", "Question", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (result == MessageBoxResult.Cancel)
                    return;

                if (result == MessageBoxResult.No)
                    kept.Add(file.To);

            }

        try
        {
            if (!Directory.Exists(char_folder))
                Directory.CreateDirectory(char_folder);
            if (!Directory.Exists(Path.Combine(char_folder, "Images")))
                Directory.CreateDirectory(Path.Combine(char_folder, "Images"));

            // Source files that do not exist, such as an unused layout image, and targets the user
            // chose to keep are skipped.
            foreach (var file in files)
                if (File.Exists(file.From) && !kept.Contains(file.To))
                    File.Copy(file.From, file.To, true);
        }
        catch (Exception exception)
        {
            ServiceLocator.Get<IMessageBoxService>().ShowError("Error", exception.Message, exception);
        }

        // The library rescans even after a failed copy, so files already copied show up.
        sel.Refresh();
    }

    /// <summary>
    /// Remembers the last directory under a settings key, by default "TTC-" followed by the
    /// caption, for example "TTC-Open Existing Results". An empty stored value falls back to
    /// defaultDirectory. Returns null when the dialog is cancelled.
    /// </summary>
    private static string ShowOpenFileDialog(string caption, string filter, string defaultDirectory, string userSettingKey = null)
    {
        string key = userSettingKey ?? string.Format("{0}-{1}", "TTC", caption);
        string val = UserSettings.GetValue(key);

        val = string.IsNullOrEmpty(val) ? defaultDirectory : val;

        var dlg = new OpenFileDialog
        {
            Title = caption,
            Filter = filter,
            InitialDirectory = val,
        };

        var result = dlg.ShowDialog();
        // ShowDialog returns a nullable bool. Only true counts as a chosen file.
        if (result == null || result == false)
            return null;

        // Only the directory is stored, so the next dialog with the same key starts there.
        UserSettings.SetValue(key, Path.GetDirectoryName(dlg.FileName));

        return dlg.FileName;
    }
}
}
