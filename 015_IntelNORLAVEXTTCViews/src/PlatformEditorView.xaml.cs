/*
 * Code-behind for a WPF editor of a platform characterization. It builds the editor's commands and
 * its Tools and Edit menu entries, and answers the host's close and save requests. It also turns
 * view-model property changes into manual refreshes of controls that bindings do not update on
 * their own. A separate group of methods builds one checkbox per thermal source and keeps their
 * checked state in step with the selected source's group. Saving always ends in SavePlatform,
 * which asks for a path when needed and raises DocumentSaved only on success.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Intel.NORLAVEX.Common;
using Intel.NORLAVEX.Common.Commands;
using Intel.NORLAVEX.Common.Interfaces;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.Common.ViewModels;
using Intel.NORLAVEX.Common.Views;
using ViewBase = Intel.NORLAVEX.Common.Views.ViewBase;
using Intel.NORLAVEX.Framework;
using Intel.NORLAVEX.TTC.Interfaces.RCNetwork;
using Intel.NORLAVEX.TTC.Models.Characterization;
using Intel.NORLAVEX.TTC.Models.PlatformEditor;
using Intel.NORLAVEX.TTC.ViewModels;
using Intel.NORLAVEX.TTC.ViewModels.PlatformEditing;
using Intel.NORLAVEX.TTC.Views.PlatformEditing;
using Microsoft.Win32;

namespace Intel.NORLAVEX.TTC.Views
{
    public partial class PlatformEditorView : ViewBase, IMenuProvider, IEditor
    {
        private bool _curveFitCompleteSignaled;

        /// <summary>
        /// The view model is stored first because the PlatformEditorViewModel property reads it
        /// back from ViewModel, and most later steps use that property. The commands are created
        /// before InitializeComponent, so they already exist when the markup loads.
        /// </summary>
        public PlatformEditorView(PlatformEditorViewModel viewModel)
        {
            SetViewModel(viewModel);
            viewModel.PropertyChanged += PlatformEditorViewModel_PropertyChanged;

            // New, Revert, the curve-fit wizard and RC import are always enabled. Save and Save As
            // are enabled only while the view model reports HasChanges.
            NewCommand = new DelegateCommand(this.DoNewPlatform, param => true);
            SaveCommand = new DelegateCommand(this.DoSavePlatform, this.CanSavePlatform);
            SaveAsCommand = new DelegateCommand(this.DoSavePlatformAs, this.CanSavePlatform);

            RevertCommand = new DelegateCommand(this.DoRevertPlatform, parm => true);
            CurveFitWizardCommand = new DelegateCommand(this.DoCurveFitWizard, param => true);
            ImportRCNetworkModelCommand = new DelegateCommand(this.DoImportRCNetworkModel, param => true);

            InitializeComponent();
            // The dependency list is fed directly from the view model rather than bound.
            // RefreshSourceDependencyList assigns it again whenever a SelectedSource* property
            // changes.
            this._sdSourceDependencyList.ItemsSource = viewModel.SelectedSourceDependencyList;
            _curveFitCompleteSignaled = false;
            // Resetting the DataContext makes every binding read the view model afresh; the radio
            // buttons are not bound, so they are synced by hand next.
            RefreshViewModelBindings();
            ManuallyBindRadioButtons();

            // The Tools region gets the two dialog launchers, and the Edit region gets a separator
            // plus the view model's own copy and paste commands.
            MenuContainer = new MenuContainer();
            MenuContainer[MenuRegions.TOOLS] = new[] {
                new MenuItem()
                {
                    Header = "Curve Fit Wizard...",
                    Command = this.CurveFitWizardCommand,
                    ToolTip = "Launch curve fit wizard."
                },
                new MenuItem()
                {
                    Header = "Import RC Circuit...",
                    Command = this.ImportRCNetworkModelCommand,
                    ToolTip = "Derive the thermal constants from an RC circuit."
                },
            };
            MenuContainer[MenuRegions.EDIT] = new Control[] {
                new Separator(),
                new MenuItem()
                {
                    Header = "Copy Use Case Values",
                    Command = viewModel.CopyUseCaseValuesCommand,
                    ToolTip = "Copy per-use case value settings for all sources to the clipboard."
                },
                new MenuItem()
                {
                    Header = "Paste Use Case Values",
                    Command = viewModel.PasteUseCaseValuesCommand,
                    ToolTip = "Paste per-use case value settings for all sources to the clipboard."
                }
            };

            //On every change to the datacontext, reset and re-set the binding for the bridge resource
            this.DataContextChanged += delegate(Object sender, DependencyPropertyChangedEventArgs e)
                {
                    if (sender != null)
                    {
                        // An element kept in Resources is not part of the element tree, so it
                        // inherits no DataContext. Copying the DataContext across lets markup that
                        // binds through this resource reach the current view model.
                        FrameworkElement proxyControl = this.Resources["DataContextBridge"] as FrameworkElement;
                        proxyControl.DataContext = this.DataContext;
                    }
                };

            // The list must exist before UpdateGroupSources runs, because that method clears and
            // refills it.
            GroupCheckBoxItems = new List<CheckBox>();
            // This covers additions and removals in the current collection. If the collection
            // object itself is replaced, the "Sources" branch of the property handler
            // re-subscribes.
            PlatformEditorViewModel.Sources.CollectionChanged += UpdateGroupSources;
            UpdateGroupSources();
        }
        /// <summary>
        /// Backed by IsReadOnlyProperty, which is registered without metadata, so its default is
        /// false.
        /// </summary>
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { this.SetValue(IsReadOnlyProperty, value); }
        }

        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(PlatformEditorView));

        /// <summary>
        /// Names of view-model properties that describe the front skin grid: platform size, layout
        /// image, offsets, intervals and cell counts. The back list below differs only in the
        /// Front/Back prefix.
        /// </summary>
        private static readonly List<string> FRONT_SKIN_GRID_VM_FIELDS = new[]
            {
                "PlatformWidth",
                "PlatformHeight",
                "FrontLayoutImageUri",
                "FrontXOffset",
                "FrontYOffset",
                "FrontXInterval",
                "FrontYInterval",
                "FrontWidthCount",
                "FrontHeightCount"
            }.ToList();

        private static readonly List<string> BACK_SKIN_GRID_VM_FIELDS = new[]
            {
                "PlatformWidth",
                "PlatformHeight",
                "BackLayoutImageUri",
                "BackXOffset",
                "BackYOffset",
                "BackXInterval",
                "BackYInterval",
                "BackWidthCount",
                "BackHeightCount"
            }.ToList();

        #region IEditor implementation 
        /// <summary>
        /// Proxies the view model's Filepath. PropertyChanged is raised only when the value
        /// actually differs, so assigning the same path raises nothing.
        /// </summary>
        public string DocumentPath
        {
            get { return PlatformEditorViewModel.Filepath; }
            set
            {
                if (PlatformEditorViewModel.Filepath != value)
                {
                    PlatformEditorViewModel.Filepath = value;
                    NotifyPropertyChanged("DocumentPath");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event DocumentSavedHandler DocumentSaved;

        /// <summary>
        /// Closing proceeds without a prompt when nothing changed. Cancel keeps the editor open, No
        /// discards the edits, and Yes closes only if SavePlatform returns true, so a cancelled
        /// file dialog or a failed save keeps the editor open.
        /// </summary>
        public bool CanClose()
        {
            if (!PlatformEditorViewModel.HasChanges)
            {
                return true;
            }

            MessageBoxResult result = MessageBox.Show("Platform definition was modified.\nSave changes?", "Question", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
            if (result == MessageBoxResult.Cancel)
            {
                return false;
            }

            if (result == MessageBoxResult.No)
            {
                return true;
            }

            return SavePlatform("Save Platform");
        }
        #endregion
        #region ICanExecuteCommands Members

        public ICommand NewCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand SaveAsCommand { get; set; }
        public ICommand RevertCommand { get; set; }
        public ICommand CurveFitWizardCommand { get; set; }
        public ICommand ImportRCNetworkModelCommand { get; protected set; }
        #endregion

        #region clean code
        /// <summary>
        /// Runs the RC circuit dialog modally over this view's window. A null or false result means
        /// cancel and does nothing. Otherwise the circuit built by the dialog's view model goes to
        /// ImportRCCircuit, and any exception from building or importing it is shown as an error
        /// box.
        /// </summary>
        private void DoImportRCNetworkModel(object obj)
        {
            RCCircuitViewModel vm = new RCCircuitViewModel();
            ImportRCCircuitDlg dlg = new ImportRCCircuitDlg(vm);
            dlg.Owner = Window.GetWindow(this);
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            bool? result = dlg.ShowDialog();

            if (result == null || result == false)
            {
                return;
            }

            {
                try
                {
                    PlatformEditorViewModel.ImportRCCircuit(vm.GetCircuit());
                }
                catch (Exception ex)
                {
                    MessageBox.Show(
                        ex.Message,
                        "Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Stops at the first resistor, then capacitor, that is zero or negative, shows it, and
        /// returns false. For example, resistors {1.5, 0} fail on 0 and the capacitors are never
        /// checked. Empty lists pass.
        /// </summary>
        private bool Validate(IRCNetworkModel model)
        {
            foreach (double dVal in model.Resistors)
            {
                double value = (double)dVal;
                if (value <= 0f)
                {
                    MessageBox.Show(
                        "Incorrent resistance value: " + value,
                        "Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    return false;
                }
            }

            foreach (double dVal in model.Capacitors)
            {
                double value = (double)dVal;
                if (value <= 0f)
                {
                    MessageBox.Show(
                        "Incorrent capacitance value: " + value,
                        "Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    return false;
                }
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Null when the stored view model is of another type.
        /// </summary>
        public PlatformEditorViewModel PlatformEditorViewModel 
        {
            get { return this.ViewModel as PlatformEditorViewModel; }
        }

        #region IMenuProvider Members

        #region IMenuProvider Members

        public MenuContainer MenuContainer { get; protected set; }

        #endregion

        #endregion

        #region PropertyChangeEvents
        /// <summary>
        /// Keeps controls that bindings do not refresh on their own in step with view-model
        /// changes. Branches are independent ifs, so one name can match several.
        /// "SelectedSourceDependencyList" and "SelectedSourceType" both also match the
        /// StartsWith("SelectedSource") branch, so they refresh the source lists, radio buttons and
        /// group checks too, before their own branch runs.
        /// </summary>
        public void PlatformEditorViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PlatformEditorViewModel viewModel = this.ViewModel as PlatformEditorViewModel;
            if (viewModel == null)
            {
                return;
            }

            if (e.PropertyName.Equals("UseCases"))
            {
                ManuallyBindRadioButtons();
            }
            if (e.PropertyName.Equals("ExtraInfoElements"))
            {
                this._extraInfoListView.Items.Refresh();
            }
            if (e.PropertyName.Equals("SelectedExtraInfoElement"))
            {
                viewModel.DeleteExtraInfoCommand.CanExecute(null);
            }
            if (e.PropertyName.StartsWith("SelectedSource"))
            {
                RefreshSourceDependencyList();
                viewModel.DeleteSourceCommand.CanExecute(null);

                this._sourcesBox.Items.Refresh();
                ManuallyBindRadioButtons();

                CheckGroupSources();
            }
            if (e.PropertyName.Equals("SelectedUseCase"))
            {
                viewModel.DeleteUseCaseCommand.CanExecute(null);
            }
            if (e.PropertyName.Equals("SkinMapOrientation"))
            {
                ManuallyBindRadioButtons();
            }

            if (e.PropertyName.Equals("SelectedSourceDependencyList"))
            {
                this._sdSourceDependencyList.Items.Refresh();
            }

            if (e.PropertyName.Equals("Sources"))
            {
                // Removing a handler that is not attached has no effect, so this remove-then-add
                // leaves exactly one subscription on the new collection.
                if (PlatformEditorViewModel.Sources != null)
                {
                    // Not sure whether this could cause double-bindings, so remove first and forget failures
                    PlatformEditorViewModel.Sources.CollectionChanged -= UpdateGroupSources;
                    PlatformEditorViewModel.Sources.CollectionChanged += UpdateGroupSources;
                }
                UpdateGroupSources();
            }

            if (e.PropertyName.Equals("SelectedSourceType"))
            {
                // User selected a new source type. If the new type is something other than ThermalSource,
                // we should update any collections in the VM(s) that need data to be copied.
                if (PlatformEditorViewModel != null)
                {
                    // The set of thermal sources may have changed, so the group checkboxes are
                    // rebuilt right after.
                    PlatformEditorViewModel.OnSourceNoLongerThermal();
                }
                UpdateGroupSources();
            }
        }

        /// <summary>
        /// Edits of the use-case name and duty cycle, the dependent-source weights and power and
        /// the option name and value go to objects that raise no change the view model tracks;
        /// their bindings notify here instead.
        /// </summary>
        private void OnBindingSourceUpdated(object sender, DataTransferEventArgs e)
        {
            // Marking the document dirty enables Save and Save As through CanSavePlatform and
            // makes CanClose prompt.
            PlatformEditorViewModel.HasChanges = true;
        }

        public void OnListBoxItemContainerFocused(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Selecting the item whenever keyboard focus enters it means that clicking into an
            // editor inside a row also selects that row.
            ListBoxItem lbi = sender as ListBoxItem;
            if (lbi != null)
            {
                lbi.IsSelected = true;
            }
        }


        /// <summary>
        /// Nothing happens when there is no view model. A sender other than the two orientation
        /// buttons throws.
        /// </summary>
        public void OrientationRadioButtonChecked(object sender, RoutedEventArgs e)
        {
            PlatformEditorViewModel viewModel = this.ViewModel as PlatformEditorViewModel;
            if (viewModel != null)
            {
                if (Object.Equals(sender, RBPortrait))
                {
                    viewModel.SkinMapOrientation = MapOrientation.Portrait;
                }
                else if (Object.Equals(sender, RBLandscape))
                {
                    viewModel.SkinMapOrientation = MapOrientation.Landscape;
                }
                else
                {
                    throw new InvalidOperationException("Invalid radio button input for map aspect");
                }
            }
        }

        #endregion

        /// <summary>
        /// Only the first added item is used. Picking an option sets SelectedUCSourceOption and
        /// leaves SelectedUseCaseSource unchanged. Picking a row clears the option and selects that
        /// source. An empty selection clears only the source.
        /// </summary>
        public void OnUseCaseValueGridSelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                Object selectedItem = e.AddedItems[0];
                if (selectedItem is SourceOption)
                {
                    // If they select the "Option" we need to not reset the SelectedUC
                    PlatformEditorViewModel.SelectedUCSourceOption = selectedItem as SourceOption;
                }
                else
                {
                    PlatformEditorViewModel.SelectedUCSourceOption = null;
                    PlatformEditorViewModel.SelectedUseCaseSource = selectedItem as EditableUseCaseSource;
                }
            }
            else
            {
                PlatformEditorViewModel.SelectedUseCaseSource = null;
            }
        }

        /// <summary>
        /// While a source is selected, it is pointed for the moment at the grid's current row, so
        /// that AddUCValueCommand acts on the row being edited. The option list inside the clicked
        /// button's row is then refreshed, and the earlier selection is restored.
        /// </summary>
        public void AddUCSourceOptionButtonClicked(Object sender, RoutedEventArgs e)
        {
            var prevSelectedSource = PlatformEditorViewModel.SelectedUseCaseSource;
            if (PlatformEditorViewModel.SelectedUseCaseSource != null)
            {
                if (UseCaseValueGrid.CurrentItem != null)
                {
                    PlatformEditorViewModel.SelectedUseCaseSource = UseCaseValueGrid.CurrentItem as EditableUseCaseSource;
                }
            }
            PlatformEditorViewModel.AddUCValueCommand.Execute(null);

            RefreshUCValueOptionList(sender);
            PlatformEditorViewModel.SelectedUseCaseSource = prevSelectedSource;
        }

        /// <summary>
        /// The selection is restored after the command, so deleting an option does not change which
        /// source is selected.
        /// </summary>
        public void DeleteUCSourceOptionButtonClicked(Object sender, RoutedEventArgs e)
        {
            var prevSelectedSource = PlatformEditorViewModel.SelectedUseCaseSource;
            PlatformEditorViewModel.DeleteUCValueCommand.Execute(null);

            RefreshUCValueOptionList(sender);
            PlatformEditorViewModel.SelectedUseCaseSource = prevSelectedSource;
        }

        public void ParentWindowSizeChanged(Object sender, SizeChangedEventArgs e)
        {
            SkinMapTab.UpdateLayout();
        }

        /// <summary>
        /// Both helpers return matching descendants found through Utilities.FindChildrenOfType.
        /// </summary>
        public static IEnumerable<ListViewItem> GetListViewItemsFromList(ListView lv)
        {
            return Utilities.FindChildrenOfType<ListViewItem>(lv);
        }

        public static IEnumerable<RadioButton> GetRadioButtonsFromListViewItem(ListViewItem lvi)
        {
            return Utilities.FindChildrenOfType<RadioButton>(lvi);
        }

        #region private methods

        /// <summary>
        /// Assigning the same object again would not raise DataContextChanged. Clearing it first
        /// forces all bindings, and the bridge resource, to pick the view model up again.
        /// </summary>
        private void RefreshViewModelBindings()
        {
            this.DataContext = null;
            this.DataContext = PlatformEditorViewModel;
        }


        private void ExtraInfoListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            PlatformEditorViewModel viewModel = this.ViewModel as PlatformEditorViewModel;
            if (viewModel != null)
            {
                // With nothing added (a cleared selection), the view model's selected element
                // becomes null.
                viewModel.SelectedExtraInfoElement = (e.AddedItems.Count > 0) ? e.AddedItems[0] as InformationElementViewModel : null;
            }
        }

        /// <summary>
        /// The orientation buttons are set from the view model each time, so they never drift from
        /// it. The dependent-source panel is enabled only for Dependent sources. With no selected
        /// source, it keeps whatever state it had.
        /// </summary>
        private void ManuallyBindRadioButtons()
        {
            PlatformEditorViewModel viewModel = this.ViewModel as PlatformEditorViewModel;

            if (viewModel != null)
            {

                RBPortrait.IsChecked = viewModel.SkinMapOrientation == MapOrientation.Portrait;
                RBLandscape.IsChecked = viewModel.SkinMapOrientation == MapOrientation.Landscape;

                if (viewModel.SelectedSource != null)
                {
                    this.DependentSourceInfoPanel.IsEnabled = viewModel.SelectedSource.Type == Enums.EditableSourceType.Dependent;
                }
                RefreshUseCaseValueListItems();
            }
        }

        private void RefreshSourceDependencyList()
        {
            // ItemsSource is assigned again because the view model may hand back a different list
            // for the newly selected source.
            this._sdSourceDependencyList.ItemsSource = PlatformEditorViewModel.SelectedSourceDependencyList;
            this._sdSourceDependencyList.Items.Refresh();
        }

        private void DoNewPlatform(object obj)
        {
            // NewCharacterization replaces the content, so bindings are reset afterwards.
            PlatformEditorViewModel.NewCharacterization();
            RefreshViewModelBindings();
        }

        private bool CanSavePlatform(object arg)
        {
            return PlatformEditorViewModel.HasChanges;
        }

        private void DoSavePlatform(object obj)
        {
            SavePlatform("Save Platform Characterization");
        }

        private void DoSavePlatformAs(object obj)
        {
            SavePlatform("Save Platform Characterization As", true);
        }

        const string SAVE_LOAD_PLATFORM_USER_SETTING_KEY = "PlatformEditorView-Save-Load-PlatformCharacterization";

        private bool SavePlatform(string caption, bool saveAs = false)
        {
            // Check if we have a valid path
            string filepath = PlatformEditorViewModel.Filepath;
            // A dialog is shown when there is no path yet, when the characterization has no name,
            // or for Save As. The suggested file name is the characterization's Filename, a dot,
            // and the configured extension.
            if (filepath == null || PlatformEditorViewModel.Name == null || saveAs)
            {
                //Show Dialog

                //get the locationString for this save
                string currentCharacterizationsLocation = FileUtilities.GetUserFolder(ConfigSettings.CharacterizationFolderName);

                filepath = ShowSaveFileDialog(caption, "Characterizations|*." + ConfigSettings.CharacterizationFileExtension,
                    currentCharacterizationsLocation, PlatformEditorViewModel.Characterization.Filename + "." + ConfigSettings.CharacterizationFileExtension, SAVE_LOAD_PLATFORM_USER_SETTING_KEY);

                //if the user hits cancel in the file dialogue, return to the view.
                if (filepath == null)
                {
                    return false;
                }
            }
            try
            {
                PlatformEditorViewModel.SaveCharacterization(filepath);
            }
            catch (Exception e)
            {
                // Save errors are reported and return false, and DocumentSaved is not raised.
                this.MessageBoxService.ShowError("Error saving characterization", e.Message, e);
                return false;
            }

            NotifyDocumentSaved();

            return true;
        }

        private bool CanRevertPlatform(object arg)
        {
            return true;
        }

        private void DoRevertPlatform(object obj)
        {
        }

        /// <summary>
        /// Opens the 64-bit view of HKEY_LOCAL_MACHINE, then the given subkey. It reports true if
        /// any child key holds a non-empty MATLABROOT value, and Any stops at the first such child.
        /// A missing key gives false, and any exception is swallowed, which also gives false.
        /// </summary>
        private bool ScanForMatlabRootKey(string subkeyPath)
        {
            bool matchFound = false;
            try
            {
                RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                RegistryKey matlabKey = null;
                if (baseKey != null)
                {
                    matlabKey = baseKey.OpenSubKey(subkeyPath);
                }

                if (matlabKey != null)
                {
                    String[] skNames = matlabKey.GetSubKeyNames();
                    IEnumerable<RegistryKey> productKeys = skNames.Select((String skName) => { return matlabKey.OpenSubKey(skName); });

                    if (productKeys.Where((RegistryKey productKey) => { return productKey != null; })
                                   .Select((RegistryKey productKey) => { return productKey.GetValue(MATLAB_ROOT_KV_KEY, null); })
                                   .Any((Object value) => { return value != null && !value.ToString().Equals(""); }))
                    {
                        matchFound = true;
                    }
                }
            }
            catch (Exception)
            {
                // Nothing? We don't care if we fail. It just won't hit.
            }

            return matchFound;
        }

        private bool MatlabProductInstalled()
        {
            // The second key is read only when the first finds nothing.
            return ScanForMatlabRootKey(MATLAB_APPLICATION_REGISTRY_KEY) || ScanForMatlabRootKey(MATLAB_COMPILER_RUNTIME_REGISTRY_KEY);
        }

        const string MATLAB_APPLICATION_REGISTRY_KEY = @"Software\MathWorks\MATLAB";
        const string MATLAB_COMPILER_RUNTIME_REGISTRY_KEY = @"Software\MathWorks\MATLAB Compiler Runtime";
        const string MATLAB_ROOT_KV_KEY = "MATLABROOT";

        /// <summary>
        /// Does nothing without a view model, and stops with an error if neither registry location
        /// shows an install. It calls PackCharacterization before handing Characterization to the
        /// wizard, which runs in a modal 800x600 window over this view.
        /// </summary>
        private void DoCurveFitWizard(object obj)
        {
            PlatformEditorViewModel viewModel = this.PlatformEditorViewModel;
            if (viewModel == null)
            {
                return;
            }

            if (!MatlabProductInstalled())
            {
                ServiceLocator.Get<IMessageBoxService>().ShowError(
                    "Matlab not installed",
                    "Please install Matlab or Matlab Compiler Runtime (version R2013a or later) to use this feature.",
                    "Matlab not installed");
                return;
            }

            PlatformEditorViewModel.PackCharacterization();

            CurveFitWizard wizard = new CurveFitWizard(viewModel.Characterization);

            var dlg = new Window()
            {
                Owner = Window.GetWindow(this),
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Width = 800,
                Height = 600,
                Title = "Curve Fit Wizard",
                Content = wizard
            };

            // Explicitly let the DLG read the system's font smoothing settings (see: http://msdn.microsoft.com/en-us/library/aa970267%28v=vs.110%29.aspx )
            TextOptions.SetTextFormattingMode(dlg, TextFormattingMode.Display);

            // Setting DialogResult on a modal window closes it, so the wizard's finish event ends
            // ShowDialog, with canceled mapped to false.
            wizard.WizardFinished += delegate(bool canceled)
            {
                dlg.DialogResult = !canceled;
            };

            bool? result = dlg.ShowDialog();

            // On success the view model reloads from the characterization, bindings and tabs are
            // refreshed, and the document is marked dirty so it can be saved. On cancel, only the
            // bindings are reset.
            if (result != null && result == true)
            {
                viewModel.RefreshFromPlatformCharacterization();
                RefreshViewModelBindings();
                MainTabControl.Items.Refresh();
                viewModel.HasChanges = true;
            }
            else
            {
                RefreshViewModelBindings();
                // User Cancelled wizard
            }
        }

        private void RefreshUseCaseValueListItems()
        {
            UseCaseValueGrid.Items.Refresh();
        }

        /// <summary>
        /// Walks up from the clicked button to its DataGridRow, then down to the first ListView in
        /// that row, and refreshes it. A sender that is not a DependencyObject, or that has no such
        /// row or list, is ignored.
        /// </summary>
        private void RefreshUCValueOptionList(Object fromButton)
        {
            DependencyObject button = fromButton as DependencyObject;
            if (button != null)
            {
                DataGridRow hostingRow = Utilities.TryFindParent<DataGridRow>(fromButton as DependencyObject);
                if (hostingRow != null)
                {
                    ListView UCValueOptionGrid = Utilities.FindVisualChild<ListView>(hostingRow);
                    if (UCValueOptionGrid != null)
                    {
                        UCValueOptionGrid.Items.Refresh();
                    }
                }
            }
        }

        private void OnSave(object sender, ExecutedRoutedEventArgs e)
        {
            DoSavePlatform(sender);
            // Marking the routed command handled stops it from routing further up the tree.
            e.Handled = true;
        }

        private void OnSaveAs(object sender, ExecutedRoutedEventArgs e)
        {
            DoSavePlatformAs(sender);
            e.Handled = true;
        }

        private void OnCanExecuteSave(object sender, CanExecuteRoutedEventArgs e)
        {
            // Routed Save follows the same HasChanges rule as SaveCommand.
            e.CanExecute = CanSavePlatform(sender);
            e.Handled = true;
        }

        private void NotifyPropertyChanged(string p)
        {
            // Raised only when there are subscribers.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(p));
            }
        }

        private void NotifyDocumentSaved()
        {
            if (DocumentSaved != null)
            {
                DocumentSaved(this);
            }
        }
        #endregion
        #region Source grouping

        // Each checkbox is bound to the source by name and allows management of Group and Grouped sources
        public List<CheckBox> GroupCheckBoxItems { get; set; }

        /// <summary>
        /// When our source collection is updated, we need to refresh what we allow the UI to display
        /// </summary>
        /// <param name="sender">The view model's sources collection</param>
        /// <param name="e">Arguments that say what got added or removed</param>
        void UpdateGroupSources(
            object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UpdateGroupSources();
        }

        void CheckGroupSources()
        {
            // Sources are matched to checkboxes by Name, not by reference. Nothing is changed when
            // there is no selected source or it has no group list.
            EditableSource source = this.PlatformEditorViewModel.SelectedSource;
            if (source == null || source.GroupSources == null)
                return;

            foreach (CheckBox checkBox in GroupCheckBoxItems)
            {
                if (source.GroupSources.FirstOrDefault(x => { return x.Name == (checkBox.DataContext as EditableSource).Name; }) != null)
                {
                    // Checked and unchecked event detach and reattach to stop and infinite look between the object model and the UI
                    checkBox.Checked -= SourceGroupChecked;
                    checkBox.IsChecked = true;
                    checkBox.Checked += SourceGroupChecked;
                }
                else
                {
                    checkBox.Unchecked -= SourceGroupUnchecked;
                    checkBox.IsChecked = false;
                    checkBox.Unchecked += SourceGroupUnchecked;
                }
            }

            NotifyPropertyChanged("GroupCheckBoxItems");
            // The list is a plain List, so the view of it is refreshed explicitly.
            WPFUtils.RefreshViewOfSource(GroupCheckBoxItems);
        }

        void UpdateGroupSources()
        {
            // Handlers are detached before the old boxes are dropped, so discarded checkboxes can
            // no longer reach the view model.
            ClearGroupCheckBoxItems();

            if (PlatformEditorViewModel == null)
            {
                // If the VM has not been created yet, continue to exist without building anything
                return;
            }

            // One checkbox per thermal source. Its DataContext is the source, and its label binds
            // to Name through that DataContext, so renames show without a rebuild.
            foreach (EditableSource source in PlatformEditorViewModel.ThermalSources)
            {
                CheckBox checkBox = new CheckBox();
                checkBox.Checked += SourceGroupChecked;
                checkBox.Unchecked += SourceGroupUnchecked;
                checkBox.DataContext = source;
                TextBlock txtBlock = new TextBlock();
                Binding txtBlockBinding = new Binding("Name");
                txtBlock.SetBinding(TextBlock.TextProperty, txtBlockBinding);

                checkBox.Content = txtBlock;
                GroupCheckBoxItems.Add(checkBox);
            }

            // New boxes start unchecked; this sets their state from the selected source's group.
            CheckGroupSources();
        }

        void ClearGroupCheckBoxItems()
        {
            foreach (CheckBox checkBox in GroupCheckBoxItems)
            {
                checkBox.Checked -= SourceGroupChecked;
                checkBox.Unchecked -= SourceGroupUnchecked;
            }

            GroupCheckBoxItems.Clear();
        }

        /// <summary>
        /// Called when a user checks a box in the UI
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SourceGroupChecked(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox == null)
            {
                return;
            }

            // DataContext is the EditableSource assigned in UpdateGroupSources.
            PlatformEditorViewModel.OnGroupSourceChecked(checkBox.DataContext as EditableSource);
        }

        /// <summary>
        /// Called when the user unchecks a box in the UI
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SourceGroupUnchecked(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox == null)
            {
                return;
            }

            // Mirrors SourceGroupChecked for removal from the selected source's group.
            PlatformEditorViewModel.OnGroupSourceUnChecked(checkBox.DataContext as EditableSource);
        }

        #endregion
    }
}
