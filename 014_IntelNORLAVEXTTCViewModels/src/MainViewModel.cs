/*
 * Lets the user choose a transient characterization, a power profile, a thermal management policy
 * and a calculation engine, checks them against one another, and runs the engine in the
 * background. The profile and policy choices are stored in a ThermalSimulation object. Catalog
 * selections (SelectedProfileSource, SelectedPolicy) and file selections (SelectedPowerProfile,
 * SelectedThermalManagementPolicy) mirror each other through setters that call each other and stop
 * once both sides hold the same Source. Loading and validation are mostly queued with
 * InvokeDelayedAction, and a failing selection is reset to null. A run registers a progress task
 * and publishes its output through CalculatedResults, which then raises CalculatedResultsReady.
 */
namespace Intel.NORLAVEX.TTC.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Windows;
    using System.Windows.Input;

    using Intel.NORLAVEX.Common.Commands;
    using Intel.NORLAVEX.Common.Extensions;
    using Intel.NORLAVEX.Common.Models;
    using Intel.NORLAVEX.Common.Utilities;
    using Intel.NORLAVEX.Common.ViewModels;
    using Intel.NORLAVEX.TTC.Interfaces;
    using Intel.NORLAVEX.TTC.Interfaces.Characterization;
    using Intel.NORLAVEX.TTC.Interfaces.PowerProfile;
    using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement;
    using Intel.NORLAVEX.TTC.Interfaces.Results;
    using Intel.NORLAVEX.TTC.Models;

    using ConfigSettings = Common.ConfigSettings;
    using ICalculationEngine = Interfaces.Engine.ICalculationEngine;
    using IgnoreChangesAttribute = Common.Models.IgnoreChangesAttribute;
    using ObjectFactory = Models.ObjectFactory;
    using Engine = Interfaces.Engine;
    using System.IO;
    using System.Globalization;
    using Intel.NORLAVEX.Framework;

    /// <summary>
    /// The main view model.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        #region Fields
        /// <summary>
        /// The calculated results ready.
        /// </summary>
        public RoutedEventHandler CalculatedResultsReady;

        /// <summary>
        /// The _selected characterization file.
        /// </summary>
        private ConfigFile _selectedCharacterization;

        /// <summary>
        /// The _selected profile editable.
        /// </summary>
        private bool _SelectedProfileEditable;

        /// <summary>
        /// The _selected profile source.
        /// </summary>
        private CatalogItemViewModel _SelectedProfileSource;

        /// <summary>
        /// Catalog entry for the policy. It is kept in step with SelectedThermalManagementPolicy:
        /// each setter updates the other unless both already point to the same Source.
        /// </summary>
        private CatalogItemViewModel _SelectedPolicy;

        /// <summary>
        /// The _thermal management policies.
        /// </summary>
        private ObservableCollection<ConfigFile> _thermalManagementPolicies;

        /// <summary>
        /// The _engines.
        /// </summary>
        private ObservableCollection<ICalculationEngine> _engines;

        /// <summary>
        /// The _selected engine.
        /// </summary>
        private ICalculationEngine _selectedEngine;

        /// <summary>
        /// The _current calculation time step.
        /// </summary>
        private string _currentCalculationTimeStep;

        /// <summary>
        /// The _current calculation trace type.
        /// </summary>
        private string _currentCalculationTraceType;

        /// <summary>
        /// The _calculations in progress.
        /// </summary>
        private bool _calculationsInProgress;

        /// <summary>
        /// The _calculated results.
        /// </summary>
        private ICalculatedResults _calculatedResults;

        /// <summary>
        /// The _current results folder.
        /// </summary>
        private string _currentResultsFolder;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Optional. When it is null, DoRunCalculations still creates and finishes its task but
        /// does not register it anywhere.
        /// </summary>
        public ITaskManager TaskMgr { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MainViewModel"/> class.
        /// </summary>
        /// <param name="sim">
        /// The sim.
        /// </param>
        public MainViewModel(ThermalSimulation sim)
            : this()
        {
            // The backing fields are written directly, so no setter runs here: no notifications
            // are raised, no user settings are saved and no validation is queued for the loaded
            // simulation. The chained parameterless constructor has already created the commands
            // and the PropertyChanged handler.
            this._Simulation = sim;

            // PowerProfiles is not yet assigned while the constructor runs, so the source is
            // wrapped in a new catalog item rather than looked up in the catalog.
            if (this._Simulation.PowerProfile != null)
            {
                this._SelectedProfileSource = new CatalogItemViewModel(this._Simulation.PowerProfile.Source);
            }

            if (this._Simulation.ThermalManagementPolicy != null)
            {
                this._SelectedPolicy = new CatalogItemViewModel(this._Simulation.ThermalManagementPolicy.Source);
            }
            
            // Path.GetExtension returns the extension with its leading dot, so a dot is prepended
            // to the configured extension. The comparison is an ordinal == and is therefore
            // case-sensitive. A null source means the profile is not editable.
            this._SelectedProfileEditable = (this._SelectedProfileSource != null) && (Path.GetExtension(this._SelectedProfileSource.Source.FullPath)
                                          == "." + ConfigSettings.PowerProfileDefinitionFileExtension);
        }

        /// <summary>
        /// The field initializer runs before either constructor body. A view model built without
        /// arguments therefore has an empty simulation, and the other constructor replaces it. This
        /// object is the only storage for the selected profile and policy.
        /// </summary>
        private ThermalSimulation _Simulation = new ThermalSimulation();

        /// <summary>
        /// Initializes a new instance of the <see cref="MainViewModel"/> class.
        /// </summary>
        public MainViewModel()
        {
            // Refresh is always enabled and reloads the policy list and the engine list through
            // LoadLists.
            this.RefreshCommand = new DelegateCommand(this.DoRefreshLists, param => true);

            // Enabled only when all four inputs are selected. Each selection setter calls
            // CanExecute after it changes.
            this.RunCalculationsCommand = new DelegateCommand(this.DoRunCalculations, this.CanDoRunCalculations);

            this.CancelCalculationsCommand = new DelegateCommand(this.DoCancelCalculations, param => true);

            // The view model listens to its own notifications so that a change to any of the four
            // inputs discards an explicitly set results folder.
            this.PropertyChanged += this.MainViewModelPropertyChanged;
        }

        #endregion

        #region Properties
        
        /// <summary>
        /// Gets or sets the refresh command.
        /// </summary>
        public ICommand RefreshCommand { get; set; }

        /// <summary>
        /// Gets or sets the run calculations command.
        /// </summary>
        public ICommand RunCalculationsCommand { get; set; }

        /// <summary>
        /// Gets or sets the cancel calculations command.
        /// </summary>
        public ICommand CancelCalculationsCommand { get; set; }

        /// <summary>
        /// Gets or sets the policy edit command.
        /// </summary>
        public ICommand PolicyEditCommand { get; set; }

        /// <summary>
        /// Gets or sets the power profile edit command.
        /// </summary>
        public ICommand ProfileEditCommand { get; set; }

        /// <summary>
        /// Gets or sets the new command.
        /// </summary>
        public ICommand NewProfileCommand { get; set; }

        /// <summary>
        /// Returns null both when nothing is selected and when loading the characterization throws.
        /// Every exception is swallowed, so a binding to this property never faults. It is
        /// re-notified each time SelectedCharacterization changes.
        /// </summary>
        public ITransientCharacterization SelectedCharacterizationRef
        {
            get
            {
                ITransientCharacterization characterization = null;

                if (SelectedCharacterization != null)
                {
                    try
                    {
                        characterization = SelectedCharacterization.GetCharacterization();
                    }
                    catch
                    {
                        return null;
                    }
                }

                return characterization;
            }
        }

        /// <summary>
        /// Gets or sets the selected characterization file.
        /// </summary>
        [Required(ErrorMessage = "Characterization is Required")]
        public ConfigFile SelectedCharacterization
        {
            get
            {
                return this._selectedCharacterization;
            }

            set
            {
                // The inequality guard stops repeated assignment. It also ends the re-entry that
                // happens when a failed load calls ClearCharacterzation, which sets this property
                // to null.
                if (this._selectedCharacterization != value)
                {
                    this._selectedCharacterization = value;
                    NotifyPropertyChanged("SelectedCharacterization");
                    NotifyPropertyChanged("SelectedCharacterizationRef");
                    // Queued work: it saves the name, or an empty string for null, and then
                    // reloads the file. Because clearCharacterizationOnError is true, a failing
                    // file resets this property to null. The power profile is validated only when
                    // the load succeeds. For a null value the load returns true, and
                    // ValidatePowerProfile then returns at once.
                    InvokeDelayedAction(() =>
                    {
                        UserSettings.SetValue("SelectedCharacterization", (value != null) ? value.Name : string.Empty);
                        this.RunCalculationsCommand.CanExecute(null);

                        // Reads the property when the queued action runs, not the captured value,
                        // so the selection current at that moment is the one that is loaded.
                        if (!this.LoadCharacterization(this.SelectedCharacterization, false, true, false, false))
                        {
                            return;
                        }

                        this.ValidatePowerProfile();
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected power profile file.
        /// </summary>
        /// <value>The power profile file.</value>
        [Required(ErrorMessage = "Power Profile is Required")]
        public ConfigFile SelectedPowerProfile
        {
            get
            {
                // The selected profile is stored only in the simulation; there is no separate
                // field.
                return this._Simulation.PowerProfile;
            }

            set
            {
                if (this._Simulation.PowerProfile != value)
                {
                    this._Simulation.PowerProfile = value;
                    this.NotifyPropertyChanged("SelectedPowerProfile");
                    this.RunCalculationsCommand.CanExecute(null);

                    // Validation is queued only for a non-null profile. Clearing the profile needs
                    // no check.
                    if (this._Simulation.PowerProfile != null)
                    {
                        InvokeDelayedAction(() =>
                        {
                            this.ValidatePowerProfile();
                        });
                    }

                    // Keeps the catalog selection aligned. When the catalog already points to the
                    // same Source, nothing happens. Otherwise the matching catalog entry is used,
                    // or a new wrapper when the catalog is missing or has no match. Assigning it
                    // runs the SelectedProfileSource setter, which finds equal sources and stops
                    // there, so the mutual updates do not loop.
                    if (this._Simulation.PowerProfile != null)
                    {
                        if (((this.SelectedProfileSource != null) && object.Equals(this.SelectedProfileSource.Source, this._Simulation.PowerProfile.Source)))
                        {
                        }
                        else
                        {
                            CatalogItemViewModel selected = null;
                            if (this.PowerProfiles != null)
                            {
                                selected = this.PowerProfiles.FirstOrDefault(x => object.Equals(x.Source, this._Simulation.PowerProfile.Source));
                            }
                            this.SelectedProfileSource = selected ?? new CatalogItemViewModel(this._Simulation.PowerProfile.Source);
                        }
                    }
                    else if (this.SelectedProfileSource != null)
                    {
                        // The catalog setter sees that the profile is already null, so it does not
                        // call back into this setter.
                        this.SelectedProfileSource = null;
                    }
                }
            }
        }
        /// <summary>
        /// Gets a value indicating whether is selected profile editable.
        /// </summary>
        [IgnoreChanges]
        public bool IsSelectedProfileEditable
        {
            get
            {
                return this._SelectedProfileEditable;
            }

            set
            {
                if (value != this._SelectedProfileEditable)
                {
                    this._SelectedProfileEditable = value;
                    this.NotifyPropertyChanged("IsSelectedProfileEditable");
                }
            }
        }
        /// <summary>
        /// Gets or sets the selected profile source.
        /// </summary>
        public CatalogItemViewModel SelectedProfileSource
        {
            get
            {
                return this._SelectedProfileSource;
            }

            set
            {
                // Equality uses CatalogItemViewModel's Equals, so selecting an equal item again
                // causes no reload.
                if (object.Equals(value, this._SelectedProfileSource))
                {
                    return;
                }
                // The "<New...>" catalog entry is never stored. The selection is first reset to
                // null, which also clears SelectedPowerProfile unless nothing was selected. The
                // new-profile command then receives this view model, and the method returns before
                // the editable flag is recomputed.
                if (((value != null) && (value.Name == "<New...>")))
                {
                    this.SelectedProfileSource = null;
                    if (this.NewProfileCommand != null)
                    {
                        NewProfileCommand.Execute(this);
                    }
                    return;
                }
                this._SelectedProfileSource = value;
                this.NotifyPropertyChanged("SelectedProfileSource");
                // Removing the catalog selection also removes the file selection, so the two can
                // never disagree.
                if ((object.ReferenceEquals(this._SelectedProfileSource, null)))
                {
                    if (this.SelectedPowerProfile != null)
                    {
                        this.SelectedPowerProfile = null;
                    }
                }
                else
                {
                    // A new ConfigFile is created only when the current profile has a different
                    // Source. That check ends the callback from the SelectedPowerProfile setter.
                    if (((this.SelectedPowerProfile != null) && object.Equals(this.SelectedPowerProfile.Source, this._SelectedProfileSource.Source)))
                    {
                    }
                    else
                    {
                        this.SelectedPowerProfile = new ConfigFile(this._SelectedProfileSource.Source);
                    }
                }
                // Uses the same rule as the constructor: the profile is editable only when its
                // path carries the configured definition extension, compared case-sensitively.
                this.IsSelectedProfileEditable = ((this._SelectedProfileSource != null) && (Path.GetExtension(this._SelectedProfileSource.Source.FullPath) == "." + ConfigSettings.PowerProfileDefinitionFileExtension));
            }
        }

        /// <summary>
        /// Gets the power profiles.
        /// </summary>
        public CatalogViewModel PowerProfiles { get; set; }

        /// <summary>
        /// Gets or sets the selected policy.
        /// </summary>
        public CatalogItemViewModel SelectedPolicy
        {
            get
            {
                return this._SelectedPolicy;
            }

            set
            {
                // Mirrors SelectedProfileSource, but has no "<New...>" handling and no editable
                // flag.
                if (object.Equals(value, this._SelectedPolicy))
                {
                    return;
                }
                this._SelectedPolicy = value;
                this.NotifyPropertyChanged("SelectedPolicy");
                if (value == null)
                {
                    if (this.SelectedThermalManagementPolicy != null)
                    {
                        this.SelectedThermalManagementPolicy = null;
                    }
                }
                else
                {
                    // Skips creating a new file when the current policy already uses this Source.
                    // This ends the callback from the SelectedThermalManagementPolicy setter.
                    if (((this.SelectedThermalManagementPolicy != null) && object.Equals(this.SelectedThermalManagementPolicy.Source, value.Source)))
                    {
                    }
                    else
                    {
                        this.SelectedThermalManagementPolicy = new ConfigFile(value.Source);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the policies.
        /// </summary>
        public CatalogViewModel Policies { get; set; }

        /// <summary>
        /// Gets or sets the thermal management policies.
        /// </summary>
        public ObservableCollection<ConfigFile> ThermalManagementPolicies
        {
            get
            {
                return this._thermalManagementPolicies;
            }

            set
            {
                if (this._thermalManagementPolicies != value)
                {
                    this._thermalManagementPolicies = value;
                    this.NotifyPropertyChanged("ThermalManagementPolicies");
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected thermal management policy file.
        /// </summary>
        [Required(ErrorMessage = "Thermal Management Policy is Required")]
        public ConfigFile SelectedThermalManagementPolicy
        {
            get
            {
                return this._Simulation.ThermalManagementPolicy;
            }

            set
            {
                // Unlike the power profile setter, this one saves the user setting at once and
                // queues loading even for null. A null policy loads successfully and then skips
                // validation.
                if (this._Simulation.ThermalManagementPolicy != value)
                {
                    this._Simulation.ThermalManagementPolicy = value;
                    this.NotifyPropertyChanged("SelectedThermalManagementPolicy");

                    UserSettings.SetValue("SelectedThermalManagementPolicy", (value != null) ? value.Name : string.Empty);
                    this.RunCalculationsCommand.CanExecute(null);

                    // The reload runs with usingThermalManagement false, so policy.Validate() is
                    // not called at this point. Because clearThermalManagementPoliciesOnError is
                    // true, any load failure resets this property to null. The check against the
                    // characterization happens only after a successful load.
                    InvokeDelayedAction(() =>
                    {
                        if (!this.LoadThermalManagementPolicies(this.SelectedThermalManagementPolicy, false, true, false, false))
                        {
                            return;
                        }
                        this.ValidateThermalManagementPolicy();
                    });

                    // Aligns SelectedPolicy in the same way the profile setter aligns
                    // SelectedProfileSource. The catalog lookup is by Source, with a fresh wrapper
                    // as the fallback.
                    if (this._Simulation.ThermalManagementPolicy != null)
                    {
                        if (((this.SelectedPolicy != null) && object.Equals(this.SelectedPolicy.Source, this._Simulation.ThermalManagementPolicy.Source)))
                        {
                        }
                        else
                        {
                            CatalogItemViewModel selected = null;
                            if (this.Policies != null)
                            {
                                selected = this.Policies.FirstOrDefault(x => object.Equals(x.Source, this._Simulation.ThermalManagementPolicy.Source));
                            }
                            this.SelectedPolicy = selected ?? new CatalogItemViewModel(this._Simulation.ThermalManagementPolicy.Source);
                        }
                    }
                    else if (this.SelectedPolicy != null)
                    {
                        this.SelectedPolicy = null;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the engines.
        /// </summary>
        public ObservableCollection<ICalculationEngine> Engines
        {
            get
            {
                return this._engines;
            }

            set
            {
                if (this._engines != value)
                {
                    this._engines = value;
                    this.NotifyPropertyChanged("Engines");
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected engine.
        /// </summary>
        [Required(ErrorMessage = "Calculation Engine is Required")]
        public ICalculationEngine SelectedEngine
        {
            get
            {
                return this._selectedEngine;
            }

            set
            {
                if (this._selectedEngine != value)
                {
                    // The previous engine is captured before the field is overwritten, so the
                    // queued action can still unsubscribe from it.
                    var previousEngine = this.SelectedEngine;
                    this._selectedEngine = value;
                    this.NotifyPropertyChanged("SelectedEngine");

                    // Handlers are moved from the previous engine to the current SelectedEngine
                    // when the queued action runs. Without the unsubscribe, a replaced engine
                    // would keep updating the time step and trace type shown here.
                    InvokeDelayedAction(() =>
                    {
                        UserSettings.SetValue("SelectedEngine", (value != null) ? value.Name : string.Empty);

                        // unsubscribe from previous engine, if any
                        if (previousEngine != null)
                        {
                            previousEngine.TimeChanged -= this.SelectedEngine_OnTimeStepChanged;
                            previousEngine.TraceTypeChanged -= this.SelectedEngine_OnTraceTypeChanged;
                        }

                        if (value != null)
                        {
                            // subscribe to the currently selected engine
                            this.SelectedEngine.TimeChanged += this.SelectedEngine_OnTimeStepChanged;
                            this.SelectedEngine.TraceTypeChanged += this.SelectedEngine_OnTraceTypeChanged;
                        }

                        this.RunCalculationsCommand.CanExecute(null);
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets the current calculation time step.
        /// </summary>
        public string CurrentCalculationTimeStep
        {
            get
            {
                return this._currentCalculationTimeStep;
            }

            set
            {
                if (this._currentCalculationTimeStep != value)
                {
                    this._currentCalculationTimeStep = value;
                    this.NotifyPropertyChanged("CurrentCalculationTimeStep");
                }
            }
        }

        /// <summary>
        /// Gets or sets the current calculation trace type.
        /// </summary>
        public string CurrentCalculationTraceType
        {
            get
            {
                return this._currentCalculationTraceType;
            }

            set
            {
                if (this._currentCalculationTraceType != value)
                {
                    this._currentCalculationTraceType = value;
                    this.NotifyPropertyChanged("CurrentCalculationTraceType");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether calculations in progress.
        /// </summary>
        public bool CalculationsInProgress
        {
            get
            {
                return this._calculationsInProgress;
            }

            set
            {
                if (this._calculationsInProgress != value)
                {
                    this._calculationsInProgress = value;
                    this.NotifyPropertyChanged("CalculationsInProgress");
                }
            }
        }

        /// <summary>
        /// Gets or sets the calculated results.
        /// </summary>
        public ICalculatedResults CalculatedResults
        {
            get
            {
                return this._calculatedResults;
            }

            set
            {
                if (this._calculatedResults != value)
                {
                    this._calculatedResults = value;
                    this.NotifyPropertyChanged("CalculatedResults");
                    // Raised only when a different results object is assigned, and only after the
                    // property notification. Assigning the same instance again raises nothing.
                    InvokeDelayedAction(() =>
                    {
                        if (CalculatedResultsReady != null)
                        {
                            this.CalculatedResultsReady(this, new RoutedEventArgs());
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets the current results folder.
        /// </summary>
        public string CurrentResultsFolder
        {
            get
            {
                // An explicitly set folder takes precedence. Otherwise the path is built from the
                // user results folder. With characterization "A", engine "E", policy "P" and
                // profile "Q", it is that folder combined with A\E\P\Q. If any of the four is
                // missing, it is the root results folder alone.
                return this._currentResultsFolder
                       ??
                       (this.SelectedCharacterization == null || this.SelectedEngine == null || this.SelectedThermalManagementPolicy == null || this.SelectedPowerProfile == null
                            ? FileUtilities.GetUserFolder(ConfigSettings.ResultsFolderName)
                            : Path.Combine(
                                FileUtilities.GetUserFolder(ConfigSettings.ResultsFolderName),
                                this.SelectedCharacterization.Name,
                                this.SelectedEngine.Name,
                                this.SelectedThermalManagementPolicy.Name,
                                this.SelectedPowerProfile.Name));
            }

            set
            {
                if (this._currentResultsFolder != value)
                {
                    this._currentResultsFolder = value;
                    this.NotifyPropertyChanged("CurrentResultsFolder");
                }
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Refreshes the model ensuring that it has the latest data.
        /// </summary>
        public override void Refresh()
        {
        }

        /// <summary>
        /// The refresh policies.
        /// </summary>
        public void RefreshPolicies()
        {
            // Policies must already be assigned. Refresh reloads the catalog, and a "None" entry
            // is then placed first so that it is always the top choice.
            this.Policies.Refresh();
            this.Policies.Insert(0, new CatalogItemViewModel(new FileSource("None")));
        }

        /// <summary>
        /// The refresh profiles.
        /// </summary>
        public void RefreshProfiles()
        {
            // PowerProfiles must already be assigned; a null catalog throws here.
            this.PowerProfiles.Refresh();
        }

        /// <summary>
        /// The add user thermal management policy.
        /// </summary>
        /// <param name="sourcePath">
        /// The source path.
        /// </param>
        public void AddUserThermalManagementPolicy(string sourcePath)
        {
            // ThermalManagementPolicies must have been filled by LoadLists first. An existing
            // entry with the same Name is removed, so the new file replaces it and goes to the end
            // of the list. Selecting it then runs the setter's reload, validation and catalog
            // sync.
            var policy = new ConfigFile() { Location = sourcePath };

            var found = this.ThermalManagementPolicies.FirstOrDefault(item => item.Name == policy.Name);
            if (found != null)
            {
                this.ThermalManagementPolicies.Remove(found);
            }

            this.ThermalManagementPolicies.Add(policy);
            this.SelectedThermalManagementPolicy = policy;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Performs whatever work this model needs when being loaded.
        /// </summary>
        protected override void DoLoad()
        {
            // Loading fills the policy and engine lists; it does not restore any previous
            // selection.
            this.LoadLists();
        }

        /// <summary>
        /// Performs whatever work this model needs when being unloaded.
        /// </summary>
        protected override void DoUnload()
        {
            base.DoUnload();
            // Setting the engine to null queues the removal of this view model's handlers from the
            // last engine.
            this.SelectedEngine = null;
        }

        #endregion

        #region Methods
        
        /// <summary>
        /// The main view model property changed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void MainViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Clearing the stored folder lets CurrentResultsFolder recompute its path from the new
            // selections.
            if (e.PropertyName.Equals("SelectedCharacterization") || e.PropertyName.Equals("SelectedPowerProfile")
                || e.PropertyName.Equals("SelectedThermalManagementPolicy") || e.PropertyName.Equals("SelectedEngine"))
            {
                this.CurrentResultsFolder = null;
            }
        }

        /// <summary>
        /// The do refresh lists.
        /// </summary>
        /// <param name="param">
        /// The param.
        /// </param>
        private void DoRefreshLists(object param)
        {
            this.LoadLists();
        }

        /// <summary>
        /// The can do run calculations.
        /// </summary>
        /// <param name="param">
        /// The param.
        /// </param>
        /// <returns>
        /// The can do run calculations.
        /// </returns>
        private bool CanDoRunCalculations(object param)
        {
            // Requires only non-null selections. Validity is checked later, in DoRunCalculations.
            return this.SelectedCharacterization != null && this.SelectedPowerProfile != null && this.SelectedThermalManagementPolicy != null && this.SelectedEngine != null;
        }

        /// <summary>
        /// The do run calculations.
        /// </summary>
        /// <param name="param">
        /// The param.
        /// </param>
        private void DoRunCalculations(object param)
        {
            // ValidatePowerProfile resets the profile to null when it fails, so the null check
            // that follows is how that failure is detected.
            this.ValidatePowerProfile();

            // stop calculations when the power profile source validation fails
            if (this.SelectedPowerProfile == null)
            {
                return;
            }

            // ValidateThermalManagementPolicy resets the policy to null when it fails, so the null
            // check that follows is how that failure is detected.
            this.ValidateThermalManagementPolicy();

            // stop calculations when the thermal management policy validation fails
            if (this.SelectedThermalManagementPolicy == null)
            {
                return;
            }

            // Clears the progress display left by the previous run before the new run starts.
            this.CurrentCalculationTraceType = null;
            this.CurrentCalculationTimeStep = null;
            this.CalculationsInProgress = true;

            // The characterization is loaded once and shared by the profile export and the policy
            // manager.
            ITransientCharacterization characterization = this.SelectedCharacterization.GetCharacterization();

            IPowerProfile powerProfile = null;

            // Profiles with an ".xml" extension (compared case-sensitively) are definitions that
            // are loaded against the characterization and exported. Any other file is read
            // directly as a power profile.
            if (Path.GetExtension(this.SelectedPowerProfile.Location) == ".xml")
            {
                var profileDefinition = Models.PowerProfile.PowerProfileDefinition.Load(this.SelectedPowerProfile.Location, characterization);
                powerProfile = profileDefinition.Export();
            }
            else
            {
                powerProfile = this.SelectedPowerProfile.GetPowerProfile();
            }

            // A new policy manager is built for each run. It bundles the selected policy, the
            // prepared profile and the characterization that the engine receives.
            IThermalPolicyManager thermalPolicyManager =
                IObjectFactoryExt.CreateObject<IThermalPolicyManager>(new ObjectFactory());
            thermalPolicyManager.Policy = this.SelectedThermalManagementPolicy.GetThermalManagementPolicy();
            thermalPolicyManager.Profile = powerProfile;
            thermalPolicyManager.Characterization = characterization;

            // Cancelling the task stops the selected engine through CancelCalculationsCommand and
            // then finishes the task with true.
            var task = new Task("Calculations In Progress", "Calculations In Progress") { CancelCommand = tsk => { this.CancelCalculationsCommand.Execute(null); tsk.Finish(true); } };

            if (this.TaskMgr != null)
            {
                this.TaskMgr.AddTask(task);
            }

            // The engine and the progress lambda are held in locals so that the same handler can
            // be removed from the same instance in both callbacks.
            var engine = _selectedEngine;
            Engine.CalculationProgressHandler progress = (sender, ca) => OnTimeChanged(sender, ca, powerProfile, task);
            engine.TimeChanged += progress;
            // The first lambda runs the calculation, the second receives its results and the third
            // receives the exception. Both callbacks remove the progress handler and finish the
            // task. The error callback clears CalculationsInProgress itself, because
            // OnResultsReady does not run on that path.
            this.AsyncCall(null, "Error running calculations", () =>
                {
                    return SelectedEngine.Calculate(characterization, thermalPolicyManager, null);
                }, results =>
                {
                    engine.TimeChanged -= progress;
                    task.Finish();
                    this.OnResultsReady(results);
                }, error =>
                {
                    engine.TimeChanged -= progress;
                    task.Finish();
                    this.CalculationsInProgress = false;
                    return error;
                });
        }

        private void OnTimeChanged(object sender, Engine.ICalculationProgressEventArgs ca, IPowerProfile powerProfile, ITask tsk)
        {
            // Progress is the current step divided by the profile's MaxTime, so it reaches 1 when
            // the step equals MaxTime.
            tsk.Progress = ca.Step / powerProfile.MaxTime;
            tsk.Status = "Calculations In Progress";
        }

        /// <summary>
        /// The on results ready.
        /// </summary>
        /// <param name="results">
        /// The results.
        /// </param>
        private void OnResultsReady(ICalculatedResults results)
        {
            // The flag is cleared before the null check, so a run that returns no results still
            // leaves the in-progress state.
            this.CalculationsInProgress = false;

            if (results == null)
            {
                return;
            }

            // Only InvalidDataException is caught. After showing it, the results are still
            // published; any other exception from the check propagates.
            try
            {
                results.CheckForInvalidData();
            }
            catch (InvalidDataException ex)
            {
                this.ShowError("Calculation error", ex.Message, ex);
            }

            // The folder is computed from the selections current when the results arrive, not from
            // those at the start of the run.
            results.FolderPath = this.CurrentResultsFolder;
            results.CharacterizationFileUsed = this.SelectedCharacterization;
            this.CalculatedResults = results;
        }

        /// <summary>
        /// The do cancel calculations.
        /// </summary>
        /// <param name="param">
        /// The param.
        /// </param>
        private void DoCancelCalculations(object param)
        {
            // Does nothing when no engine is selected. Otherwise cancellation is left to the
            // engine.
            if (this.SelectedEngine != null)
            {
                this.SelectedEngine.Cancel();
            }
        }

        /// <summary>
        /// The load lists.
        /// </summary>
        private void LoadLists()
        {
            // The policy list is rebuilt from the application's config files, and a "None" entry
            // with no model instance is placed first.
            this.ThermalManagementPolicies = ConfigFile.GetApplicationConfigFiles(ConfigSettings.ThermalManagementPolicyFolderName, ConfigSettings.ThermalManagementPolicyFileExtension).ToObservableCollection();
            this.ThermalManagementPolicies.Insert(0, new ConfigFile() { Location = "None", ModelInstance = null});

            // find the calculation engine types
            var types = FileUtilities.FindApplicationImplementations(typeof(ICalculationEngine));
            // Each discovered engine type is instantiated with Activator.CreateInstance, which
            // needs a public parameterless constructor. Every call creates new engine instances.
            this.Engines = types.Select(type => Activator.CreateInstance(type) as ICalculationEngine).ToObservableCollection();
        }

        /// <summary>
        /// The selected engine_ on time step changed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="args">
        /// The args.
        /// </param>
        private void SelectedEngine_OnTimeStepChanged(object sender, Engine.ICalculationProgressEventArgs args)
        {
            // Invariant culture keeps the step text the same under every locale.
            this.CurrentCalculationTimeStep = args.Step.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The selected engine_ on trace type changed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="args">
        /// The args.
        /// </param>
        private void SelectedEngine_OnTraceTypeChanged(object sender, Engine.ICalculationProgressEventArgs args)
        {
            this.CurrentCalculationTraceType = args.TraceType.ToString();
        }


        #region File Validation And Loading

        /// <summary>
        /// Returns true when the file is null or loads and validates; otherwise it shows the error
        /// and returns false. With a ValidationException it clears the profile if asked, or else
        /// the characterization if asked. With any other exception it clears only the
        /// characterization, if asked. For example, ValidatePowerProfile passes
        /// clearCharacterizationOnError and clearProfileOnError: a validation failure clears the
        /// profile, and a read failure clears the characterization.
        /// </summary>
        internal bool LoadCharacterization(ConfigFile characterizationFile, bool usingThermalManagement = false, bool clearCharacterizationOnError = false, bool clearPolicyOnError = false, bool clearProfileOnError = false)
        {
            try
            {
                // reload: true forces the file to be read again, so changes made on disk since the
                // last load are picked up.
                var characterization = characterizationFile?.GetCharacterization(reload: true);
                if (characterization != null)
                {
                    characterization.Validate(characterizationFile.Name, usingThermalManagement, false);
                }
            }
            catch (Exception ex)
            {
                ShowError("Characterization error", ex.Message, ex.InnerException);

                if (ex is ValidationException)
                {
                    if (clearProfileOnError)
                    {
                        ClearPowerProfile();
                    }
                    else if (clearCharacterizationOnError)
                    {
                        ClearCharacterzation();
                    }
                }
                else
                {
                    if (clearCharacterizationOnError)
                    {
                        ClearCharacterzation();
                    }
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Reloads the policy and, only when usingThermalManagement is true, validates it. Returns
        /// false after showing any error. Validation errors are rethrown as a plain Exception with
        /// the file name prefixed: policy "P" failing with "m" becomes "P: m". The outer catch
        /// therefore never sees these as ValidationException, and clearing them depends on
        /// clearThermalManagementPoliciesOnError.
        /// </summary>
        internal bool LoadThermalManagementPolicies(ConfigFile policyFile, bool usingThermalManagement = false, bool clearThermalManagementPoliciesOnError = false, bool clearPolicyOnError = false, bool clearProfileOnError = false)
        {
            try
            {
                var policy = policyFile?.GetThermalManagementPolicy(true);
                if (policy != null)
                {
                    if (usingThermalManagement)
                    {
                        try
                        {
                            policy.Validate();
                        }
                        catch(Exception ex)
                        {
                            throw new Exception(string.Format("{0}: {1}", policyFile.Name, ex.Message), ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The inner exception is passed on, which for a rethrown validation error is the
                // original exception from Validate.
                ShowError("Thermal Management Policies error", ex.Message, ex.InnerException);

                if (ex is ValidationException)
                {
                    if (clearProfileOnError)
                    {
                        ClearPowerProfile();
                    }
                    else if (clearPolicyOnError)
                    {
                        ClearThermalManagementPolicy();
                    }
                    else if (clearThermalManagementPoliciesOnError)
                    {
                        ClearThermalManagementPolicy();
                    }
                }
                else
                {
                    if (clearThermalManagementPoliciesOnError)
                    {
                        ClearThermalManagementPolicy();
                    }
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Does nothing until both a characterization and a profile are selected. It reloads the
        /// characterization first; if that fails, the load's own clearing rules apply. The profile
        /// is then built the same way as in DoRunCalculations, but read with a reload. Any
        /// exception shows an error and clears the profile, which also clears
        /// SelectedProfileSource.
        /// </summary>
        private void ValidatePowerProfile()
        {
            if (this.SelectedCharacterization == null || this.SelectedPowerProfile == null)
            {
                return;
            }

            if (!LoadCharacterization(this.SelectedCharacterization, false, true, false, true))
            {
                return;
            }

            try
            {
                Intel.NORLAVEX.TTC.Interfaces.Characterization.ITransientCharacterization characterizationFile = this.SelectedCharacterization.GetCharacterization();

                Intel.NORLAVEX.TTC.Interfaces.PowerProfile.IPowerProfile profile = null;
                if (Path.GetExtension(this.SelectedPowerProfile.Location) == ".xml")
                {
                    var profileDefinition = Models.PowerProfile.PowerProfileDefinition.Load(this.SelectedPowerProfile.Location, characterizationFile);
                    profile = profileDefinition.Export();
                }
                else
                {
                    profile = this.SelectedPowerProfile.GetPowerProfile(true);
                }

                // Checks the profile against the characterization. The two names are passed for
                // use in messages.
                profile.Validate(characterizationFile, this.SelectedCharacterization.Name, this.SelectedPowerProfile.Name);
            }
            catch (Exception ex)
            {
                this.ShowError("Power Profile Source validation error", ex.Message, ex.InnerException);
                this.ClearPowerProfile();
            }
        }

        /// <summary>
        /// Does nothing until both a characterization and a policy are selected. A policy named
        /// "None" is accepted without any check.
        /// </summary>
        private void ValidateThermalManagementPolicy()
        {
            if (this.SelectedCharacterization == null || this.SelectedThermalManagementPolicy == null)
            {
                return;
            }

            if (this.SelectedThermalManagementPolicy.Name == "None")
            {
                return;
            }

            // usingThermalManagement is true here, so the policy's own Validate runs during the
            // load, and any failure clears the selection.
            if (!LoadThermalManagementPolicies(this.SelectedThermalManagementPolicy, true, true, true))
            {
                return;
            }

            try
            {
                Intel.NORLAVEX.TTC.Interfaces.Characterization.ITransientCharacterization characterizationFile = this.SelectedCharacterization.GetCharacterization();

                Intel.NORLAVEX.TTC.Interfaces.ThermalManagement.IThermalManagementPolicy policy =
                    this.SelectedThermalManagementPolicy.GetThermalManagementPolicy(true);
                // The policy is then checked against the characterization. Any failure shows an
                // error and clears the policy, which also clears SelectedPolicy.
                policy.Validate(characterizationFile, this.SelectedCharacterization.Name, this.SelectedThermalManagementPolicy.Name);
            }
            catch (Exception ex)
            {
                this.ShowError("Thermal Management Policy validation error", ex.Message, ex.InnerException);
                this.ClearThermalManagementPolicy();
            }
        }
        #endregion

        private void ClearThermalManagementPolicy()
        {
            // Goes through the property setter, so the user setting, the notifications and the
            // SelectedPolicy sync all run.
            this.SelectedThermalManagementPolicy = null;
        }

        private void ClearCharacterzation()
        {
            // Goes through the property setter, so its queued action records an empty setting and
            // skips validation.
            this.SelectedCharacterization = null;
        }

        private void ClearPowerProfile()
        {
            // Goes through the property setter, so SelectedProfileSource is cleared as well.
            this.SelectedPowerProfile = null;
        }
        #endregion
    }
}
