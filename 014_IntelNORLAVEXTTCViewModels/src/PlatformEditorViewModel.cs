/*
 * The loaded TransientCharacterization is the document, and its sources, use cases and information
 * elements are mirrored into observable collections that the views bind to. Most edits go through
 * OnEdited, which announces the property and sets HasChanges; the constructor's own
 * PropertyChanged handler then re-announces EditorTitle, so the title's star follows HasChanges.
 * Each editable source's last known name is tracked, so a rename can be carried into use-case
 * values, dependent weights, group members and transient constant paths. The two directions must
 * be kept in order: PackCharacterization copies editor state into the characterization before it
 * is saved or converted, and RefreshFromPlatformCharacterization rebuilds the editor after the
 * characterization itself changes.
 */
namespace Intel.NORLAVEX.TTC.ViewModels
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows.Input;

    using Intel.NORLAVEX.Common.Commands;
    using Intel.NORLAVEX.Common.Models;
    using Intel.NORLAVEX.Common.Utilities;
    using Intel.NORLAVEX.Common.ViewModels;
    using Intel.NORLAVEX.TTC.Enums;
    using Intel.NORLAVEX.TTC.Engines;
    using Intel.NORLAVEX.TTC.Interfaces.RCNetwork;
    using Intel.NORLAVEX.TTC.Models;
    using Intel.NORLAVEX.TTC.Models.Characterization;
    using Intel.NORLAVEX.TTC.Models.PlatformEditor;
    using Intel.NORLAVEX.TTC.ViewModels.PlatformEditing;

    /// <summary>
    /// Editor of a platform characterization: its information, skin map, sources (thermal,
    /// dependent or group) and use cases. The sources are edited as EditableSource, which keeps a
    /// model of each kind, and are packed back into the characterization before it is saved or
    /// handed on.
    /// </summary>
    public class PlatformEditorViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Replaced as a whole by LoadCharacterization or NewCharacterization, one of which the
        /// constructor always calls; all platform properties read and write through it.
        /// </summary>
        private TransientCharacterization _Characterization;
        /// <summary>
        /// Null or empty for a characterization never saved; Name, EditorTitle and the layout image
        /// URIs are derived from it.
        /// </summary>
        private string _Filepath;
        private EditableSource _SelectedSource;
        private InformationElementViewModel _SelectedExtraInfoElement;
        private PowerProfileUseCase _SelectedUseCase;
        private EditableUseCaseSource _SelectedUseCaseSource;
        /// <summary>
        /// The option picked inside the selected use-case source's Options; DeleteUCValueCommand
        /// needs both it and SelectedUseCaseSource.
        /// </summary>
        private SourceOption _SelectedUCSourceOption;
        /// <summary>
        /// Set from the plot dimensions on refresh and afterwards only by the SkinMapOrientation
        /// setter; PackCharacterization does not read it.
        /// </summary>
        private MapOrientation _SkinMapOrientation;
        /// <summary>
        /// Each editable source's name as last seen. When a Name change arrives, the source already
        /// holds the new name, so the old one is looked up here. Entries are added in
        /// AddEditableSource, removed on delete and cleared on refresh; a source subscribed without
        /// an entry would make the rename lookup throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<EditableSource, string> _SourceNames = new Dictionary<EditableSource, string>();

        #endregion

        #region Constructor

        /// <summary>
        /// Opens the characterization of the file, or a new one when there is none.
        /// </summary>
        public PlatformEditorViewModel(ConfigFile characterizationFile)
        {
            // In this class only the constructor assigns these collections, so bindings to them
            // stay valid; refreshes clear and refill them instead of replacing them.
            Sources = new ObservableCollection<EditableSource>();
            UseCases = new ObservableCollection<PowerProfileUseCase>();
            UseCaseValues = new ObservableCollection<EditableUseCaseSource>();
            ExtraInfoElements = new ObservableCollection<InformationElementViewModel>();

            // The CanExecute lambdas read the current selection each time they are asked, so
            // Delete and value commands are disabled while the matching item is not selected.
            AddSourceCommand = new DelegateCommand(DoAddSource, param => true);
            DeleteSourceCommand = new DelegateCommand(DoDeleteSource, param => SelectedSource != null);
            AddExtraInfoCommand = new DelegateCommand(DoAddExtraInfo, param => true);
            DeleteExtraInfoCommand = new DelegateCommand(DoDeleteExtraInfo, param => SelectedExtraInfoElement != null);
            AddUseCaseCommand = new DelegateCommand(DoAddUseCase, param => true);
            DeleteUseCaseCommand = new DelegateCommand(DoDeleteUseCase, param => SelectedUseCase != null);
            AddUCValueCommand = new DelegateCommand(DoAddUCValue, param => SelectedUseCaseSource != null);
            DeleteUCValueCommand = new DelegateCommand(DoDeleteUCValue, param => SelectedUseCaseSource != null && SelectedUCSourceOption != null);
            // Paste uses the command parameter when it is a string, otherwise the clipboard text,
            // which is null when the clipboard holds no text; PasteUseCaseValues ignores null or
            // empty input.
            CopyUseCaseValuesCommand = new DelegateCommand(param => SetClipboardText(CopyUseCaseValues()), param => UseCases.Count > 0);
            PasteUseCaseValuesCommand = new DelegateCommand(param => PasteUseCaseValues(param as string ?? GetClipboardText()), param => true);

            // Listening to its own notifications keeps the title in step with HasChanges wherever
            // HasChanges is set.
            PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == "HasChanges")
                    NotifyPropertyChanged("EditorTitle");
            };

            // A missing file or one without a location gives a new, unsaved characterization;
            // otherwise the file is loaded and becomes Filepath.
            if (characterizationFile == null || string.IsNullOrEmpty(characterizationFile.Location))
                NewCharacterization();
            else
                LoadCharacterization(characterizationFile.Location);
        }

        #endregion

        #region Document

        /// <summary>
        /// The characterization edited; packed from the editor by PackCharacterization.
        /// </summary>
        public TransientCharacterization Characterization
        {
            // Between edits and the next PackCharacterization, the source lists, information
            // elements and added or removed use cases here may lag the editor. Values typed into
            // existing use cases are already present, because UseCases holds the same objects.
            get { return _Characterization; }
        }

        public string Filepath
        {
            get { return _Filepath; }
            set
            {
                // Notifies only on a real change, and also for Name and EditorTitle, which are
                // derived from the path.
                if (_Filepath != value)
                {
                    _Filepath = value;
                    NotifyPropertyChanged("Filepath");
                    NotifyPropertyChanged("Name");
                    NotifyPropertyChanged("EditorTitle");
                }
            }
        }

        /// <summary>
        /// The file name without extension; null for a characterization never saved.
        /// </summary>
        public string Name
        {
            // Example: a Filepath of "Platforms/Laptop.xml" gives "Laptop".
            get { return string.IsNullOrEmpty(Filepath) ? null : Path.GetFileNameWithoutExtension(Filepath); }
        }

        /// <summary>
        /// The page title: the name, marked with a star while there are unsaved changes.
        /// </summary>
        public string EditorTitle
        {
            // Example: a new characterization with an edit shows "New Platform*"; after saving it
            // as "Laptop.xml" it shows "Laptop".
            get { return (Name ?? "New Platform") + (HasChanges ? "*" : ""); }
        }

        public string PlatformName
        {
            get { return _Characterization.Information.Name; }
            // Writes straight into the characterization, so packing is not needed for the name,
            // and marks the document changed.
            set { _Characterization.Information.Name = value; OnEdited("PlatformName"); }
        }

        public string PlatformDescription
        {
            get { return _Characterization.Information.Description; }
            set { _Characterization.Information.Description = value; OnEdited("PlatformDescription"); }
        }

        public void LoadCharacterization(string path)
        {
            // The cast throws InvalidCastException if the loaded model is not a
            // TransientCharacterization.
            _Characterization = (TransientCharacterization)TransientCharacterization.LoadModelInstance(new ConfigFile() { Location = path });
            // Filepath is set before the refresh, and HasChanges is cleared last, so a freshly
            // loaded document shows no star whatever the refresh touched.
            Filepath = path;
            RefreshFromPlatformCharacterization();
            HasChanges = false;
        }

        public void NewCharacterization()
        {
            // Starts with an empty use-case list; the refresh below fills the editor from this
            // empty document and resets every collection.
            _Characterization = new TransientCharacterization() { PowerProfileUseCases = new List<PowerProfileUseCase>() };
            Filepath = null;
            RefreshFromPlatformCharacterization();
            HasChanges = false;
        }

        /// <summary>
        /// Packs and writes the characterization to path, which becomes the editor's file.
        /// </summary>
        public void SaveCharacterization(string path)
        {
            // Packing first makes the written file hold the editor's current sources, use cases
            // and information.
            PackCharacterization();
            var config = new ConfigFile() { Location = path };
            // The stored file name follows the new location before the model is written.
            _Characterization.Filename = config.Name;
            _Characterization.SaveModelInstance(config, false);
            // These run only after a successful save; if SaveModelInstance throws, the old path
            // and the star remain.
            Filepath = path;
            HasChanges = false;
        }

        /// <summary>
        /// Writes the editor's sources, use cases and information into the characterization.
        /// Use-case values of sources that are no longer thermal are dropped.
        /// </summary>
        public void PackCharacterization()
        {
            // Thermal sources come in Sources order. This list is also the one group members are
            // matched against below.
            var thermal = ThermalSources.Select(x => x.EditableThermalSource).ToList();
            _Characterization.ThermalSources = thermal;
            _Characterization.DependentSources = Sources.Where(x => x.Type == EditableSourceType.Dependent).Select(x => x.EditableDependentSource).ToList();
            _Characterization.GroupSources = Sources.Where(x => x.Type == EditableSourceType.Group).Select(x => x.EditableGroupSource).ToList();
            // Group members are swapped by name for the very thermal objects packed above, and
            // members no longer thermal are dropped. Example: a group of A and B where B became
            // dependent keeps only A.
            foreach (var group in _Characterization.GroupSources)
                group.ThermalSources = group.ThermalSources.Select(x => thermal.FirstOrDefault(t => t.Name == x.Name)).Where(x => x != null).ToList();

            // Filters the shared use-case objects in place, so the editor's use cases lose these
            // entries too. Example: a value for a source now dependent is removed from every use
            // case.
            foreach (var useCase in UseCases)
                useCase.UseCaseSources = useCase.UseCaseSources.Where(x => thermal.Any(t => t.Name == x.Name)).ToList();
            _Characterization.PowerProfileUseCases = UseCases.ToList();
            // Each element view model's Model is cast back to the InformationElement it wraps.
            _Characterization.Information.InformationElements = ExtraInfoElements.Select(x => (InformationElement)x.Model).ToList();
        }

        /// <summary>
        /// Rebuilds the editor from the characterization, e.g. after the curve-fit wizard or an
        /// import changed it.
        /// </summary>
        public void RefreshFromPlatformCharacterization()
        {
            // Unsubscribing before the clear stops the discarded sources from calling back into
            // this editor.
            foreach (var source in Sources)
                source.PropertyChanged -= OnSourcePropertyChanged;
            Sources.Clear();
            _SourceNames.Clear();
            // Sources are rebuilt as thermal, then dependent, then group, so after a refresh the
            // list is grouped by kind.
            foreach (var source in _Characterization.ThermalSources)
                AddEditableSource(new EditableSource(_Characterization, source));
            foreach (var source in _Characterization.DependentSources)
                AddEditableSource(new EditableSource(_Characterization, source));
            foreach (var source in _Characterization.GroupSources)
                AddEditableSource(new EditableSource(_Characterization, source));

            // Null lists are replaced by empty ones in the characterization itself, so later code
            // can enumerate and add without checks.
            if (_Characterization.PowerProfileUseCases == null)
                _Characterization.PowerProfileUseCases = new List<PowerProfileUseCase>();
            UseCases.Clear();
            foreach (var useCase in _Characterization.PowerProfileUseCases)
                UseCases.Add(useCase);

            // Same normalisation for the information elements, which are then wrapped one view
            // model each.
            if (_Characterization.Information.InformationElements == null)
                _Characterization.Information.InformationElements = new List<InformationElement>();
            ExtraInfoElements.Clear();
            foreach (var element in _Characterization.Information.InformationElements)
                AddExtraInfoElement(element);

            var plot = _Characterization.Information.TemperaturePlotInformation;
            // Landscape only when the width is strictly greater: 300 by 200 gives Landscape, 200
            // by 200 or no plot at all gives Portrait. The field is set directly, and the change
            // is announced below.
            _SkinMapOrientation = plot != null && plot.PlatformWidth > plot.PlatformHeight ? MapOrientation.Landscape : MapOrientation.Portrait;

            // The SelectedUseCase setter rebuilds UseCaseValues when the selection actually
            // changes.
            SelectedSource = Sources.FirstOrDefault();
            SelectedUseCase = UseCases.FirstOrDefault();
            // These properties changed without going through their setters, so they are announced
            // here.
            NotifyPropertyChanged("Sources");
            NotifyPropertyChanged("UseCases");
            NotifyPropertyChanged("ExtraInfoElements");
            NotifyPropertyChanged("SkinMapOrientation");
            NotifyPropertyChanged("PlatformName");
            NotifyPropertyChanged("PlatformDescription");
        }

        /// <summary>
        /// Replaces sensors, sources and constants by those of an RC circuit, through its
        /// state-space step response.
        /// </summary>
        public void ImportRCCircuit(IRCCircuit circuit)
        {
            // Packing first lets the converter see the current edits. The converter rewrites the
            // characterization, the editor is rebuilt from it, and the result is marked unsaved.
            PackCharacterization();
            RCNetworkModelConverter.Convert(circuit, _Characterization);
            RefreshFromPlatformCharacterization();
            HasChanges = true;
        }

        /// <summary>
        /// Nothing to reload here; editor state is rebuilt by RefreshFromPlatformCharacterization.
        /// </summary>
        public override void Refresh()
        {
        }

        protected override void DoLoad()
        {
        }

        #endregion

        #region Sources

        public ObservableCollection<EditableSource> Sources { get; protected set; }

        /// <summary>
        /// Evaluated anew on each enumeration, so it follows type changes at once; callers that
        /// need a fixed list call ToList.
        /// </summary>
        public IEnumerable<EditableSource> ThermalSources
        {
            get { return Sources.Where(x => x.Type == EditableSourceType.Thermal); }
        }

        public EditableSource SelectedSource
        {
            get { return _SelectedSource; }
            set
            {
                // Type and dependency list are derived from the selection, so they are announced
                // with it.
                if (_SelectedSource != value)
                {
                    _SelectedSource = value;
                    NotifyPropertyChanged("SelectedSource");
                    NotifyPropertyChanged("SelectedSourceType");
                    NotifyPropertyChanged("SelectedSourceDependencyList");
                }
            }
        }

        public EditableSourceType SelectedSourceType
        {
            // With no selection the type reads as Thermal, and setting it does nothing.
            get { return SelectedSource != null ? SelectedSource.Type : EditableSourceType.Thermal; }
            set
            {
                if (SelectedSource != null && SelectedSource.Type != value)
                {
                    // This setter does not call OnSourceNoLongerThermal, which removes the source
                    // from groups and dependent weights.
                    SelectedSource.Type = value;
                    OnEdited("SelectedSourceType");
                    NotifyPropertyChanged("SelectedSourceDependencyList");
                }
            }
        }

        /// <summary>
        /// For a dependent source, its weight on every thermal source.
        /// </summary>
        public IEnumerable SelectedSourceDependencyList
        {
            get
            {
                if (SelectedSource == null || SelectedSource.Type != EditableSourceType.Dependent)
                    return null;
                // Reading this has a side effect: the dependent's contributing list is brought up
                // to date with the current thermal sources on every read.
                SelectedSource.UpdateContributingSourceList(ThermalSources.Select(x => x.EditableThermalSource).ToList());
                return SelectedSource.EditableDependentSource.ContributingSources;
            }
        }

        /// <summary>
        /// After the selected source stopped being thermal: no group keeps it and every dependent
        /// source drops its weight.
        /// </summary>
        public void OnSourceNoLongerThermal()
        {
            // Runs only when the selected source is no longer thermal. Groups lose it by name, and
            // every source's weights are rebuilt against the remaining thermal sources.
            if (SelectedSource == null || SelectedSource.Type == EditableSourceType.Thermal)
                return;

            var thermal = ThermalSources.Select(x => x.EditableThermalSource).ToList();
            foreach (var source in Sources)
            {
                source.GroupSources.RemoveAll(x => x.Name == SelectedSource.Name);
                source.UpdateContributingSourceList(thermal);
            }
        }

        public void OnGroupSourceChecked(EditableSource source)
        {
            // Ignored unless a group source is selected; a member already present by name is not
            // added twice.
            if (SelectedSource == null || SelectedSource.Type != EditableSourceType.Group || source == null)
                return;
            if (SelectedSource.GroupSources.Any(x => x.Name == source.Name))
                return;
            // The group stores the checked source's thermal model, the same object
            // PackCharacterization later matches by name.
            SelectedSource.GroupSources.Add(source.EditableThermalSource);
            OnEdited("SelectedSourceGroup");
        }

        public void OnGroupSourceUnChecked(EditableSource source)
        {
            if (SelectedSource == null || SelectedSource.Type != EditableSourceType.Group || source == null)
                return;
            // RemoveAll returns how many were removed, so the document is marked changed only if a
            // member was actually removed.
            if (SelectedSource.GroupSources.RemoveAll(x => x.Name == source.Name) > 0)
                OnEdited("SelectedSourceGroup");
        }

        public ICommand AddSourceCommand { get; protected set; }
        public ICommand DeleteSourceCommand { get; protected set; }

        private void AddEditableSource(EditableSource source)
        {
            // Keyed by the source instance, so two sources with equal names still have separate
            // entries.
            _SourceNames[source] = source.Name;
            source.PropertyChanged += OnSourcePropertyChanged;
            Sources.Add(source);
        }

        /// <summary>
        /// A renamed source keeps its use-case values, group memberships, weights and thermal constants.
        /// </summary>
        private void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var source = (EditableSource)sender;
            if (e.PropertyName == "Name")
            {
                // Example: renaming "CPU" to "SoC" renames every use-case value, dependent weight,
                // group member, constant path location and path node named "CPU". Any other
                // property change only marks the document changed.
                var oldName = _SourceNames[source];
                _SourceNames[source] = source.Name;
                foreach (var ucs in UseCases.Where(x => x.UseCaseSources != null).SelectMany(x => x.UseCaseSources).Where(x => x.Name == oldName))
                    ucs.Name = source.Name;
                // Every source's dependent model is scanned, whatever the source's current type.
                foreach (var cs in Sources.Where(x => x.EditableDependentSource.ContributingSources != null).SelectMany(x => x.EditableDependentSource.ContributingSources).Where(x => x.SourceName == oldName))
                    cs.SourceName = source.Name;
                foreach (var member in Sources.SelectMany(x => x.GroupSources).Where(x => x.Name == oldName))
                    member.Name = source.Name;
                // Transient constants are renamed in the characterization directly, since the
                // editor keeps no copy of them.
                foreach (var path in _Characterization.TransientConstantList.SelectMany(x => x.Paths))
                {
                    if (path.Location == oldName)
                        path.Location = source.Name;
                    foreach (var node in path.Nodes.Where(x => x.Source == oldName))
                        node.Source = source.Name;
                }
            }
            OnEdited("Sources");
        }

        private void DoAddSource(object param)
        {
            // PickNewName chooses a name based on "Source" that none of the current sources uses.
            var source = new EditableSource(_Characterization)
            {
                Name = StringUtils.PickNewName(Sources.Select(x => x.Name), "Source")
            };
            // Registered through AddEditableSource so that its renames are tracked from the start.
            AddEditableSource(source);
            SelectedSource = source;
            HasChanges = true;
        }

        private void DoDeleteSource(object param)
        {
            // Acts on SelectedSource, which this command's CanExecute requires; the parameter is
            // not used.
            var source = SelectedSource;
            // Whether the source was thermal is read first; only removing a thermal source
            // requires cleanup of groups and weights.
            var wasThermal = source.Type == EditableSourceType.Thermal;
            source.PropertyChanged -= OnSourcePropertyChanged;
            _SourceNames.Remove(source);
            // The source is removed before the thermal list is built, so the deleted source is not
            // in it.
            Sources.Remove(source);
            if (wasThermal)
            {
                var thermal = ThermalSources.Select(x => x.EditableThermalSource).ToList();
                foreach (var other in Sources)
                {
                    other.GroupSources.RemoveAll(x => x.Name == source.Name);
                    other.UpdateContributingSourceList(thermal);
                }
            }
            SelectedSource = Sources.FirstOrDefault();
            // The deleted source's value row disappears from the view; its stored use-case value
            // stays until PackCharacterization filters it out.
            RefreshUseCaseValues();
            HasChanges = true;
        }

        #endregion

        #region Skin map

        public MapOrientation SkinMapOrientation
        {
            get { return _SkinMapOrientation; }
            set
            {
                if (_SkinMapOrientation != value)
                {
                    _SkinMapOrientation = value;
                    NotifyPropertyChanged("SkinMapOrientation");
                }
            }
        }

        private TemperaturePlotInformation Plot
        {
            get
            {
                // Created on first access, so even reading a skin map property adds an empty plot
                // information to the characterization.
                if (_Characterization.Information.TemperaturePlotInformation == null)
                    _Characterization.Information.TemperaturePlotInformation = new TemperaturePlotInformation();
                return _Characterization.Information.TemperaturePlotInformation;
            }
        }

        /// <summary>
        /// Each setter writes straight into the plot information and marks the document changed.
        /// </summary>
        public double PlatformWidth { get { return Plot.PlatformWidth; } set { Plot.PlatformWidth = value; OnEdited("PlatformWidth"); } }
        public double PlatformHeight { get { return Plot.PlatformHeight; } set { Plot.PlatformHeight = value; OnEdited("PlatformHeight"); } }
        public double FrontXOffset { get { return Plot.FrontXOffset; } set { Plot.FrontXOffset = value; OnEdited("FrontXOffset"); } }
        public double FrontYOffset { get { return Plot.FrontYOffset; } set { Plot.FrontYOffset = value; OnEdited("FrontYOffset"); } }
        public double FrontXInterval { get { return Plot.FrontXInterval; } set { Plot.FrontXInterval = value; OnEdited("FrontXInterval"); } }
        public double FrontYInterval { get { return Plot.FrontYInterval; } set { Plot.FrontYInterval = value; OnEdited("FrontYInterval"); } }
        public int FrontWidthCount { get { return Plot.FrontWidthCount; } set { Plot.FrontWidthCount = value; OnEdited("FrontWidthCount"); } }
        public int FrontHeightCount { get { return Plot.FrontHeightCount; } set { Plot.FrontHeightCount = value; OnEdited("FrontHeightCount"); } }
        public double BackXOffset { get { return Plot.BackXOffset; } set { Plot.BackXOffset = value; OnEdited("BackXOffset"); } }
        public double BackYOffset { get { return Plot.BackYOffset; } set { Plot.BackYOffset = value; OnEdited("BackYOffset"); } }
        public double BackXInterval { get { return Plot.BackXInterval; } set { Plot.BackXInterval = value; OnEdited("BackXInterval"); } }
        public double BackYInterval { get { return Plot.BackYInterval; } set { Plot.BackYInterval = value; OnEdited("BackYInterval"); } }
        public int BackWidthCount { get { return Plot.BackWidthCount; } set { Plot.BackWidthCount = value; OnEdited("BackWidthCount"); } }
        public int BackHeightCount { get { return Plot.BackHeightCount; } set { Plot.BackHeightCount = value; OnEdited("BackHeightCount"); } }

        /// <summary>
        /// The layout images, in the Images folder beside the characterization file.
        /// </summary>
        public Uri FrontLayoutImageUri
        {
            // Recomputed on each read from the current Filepath and the characterization's image
            // name.
            get { return Intel.NORLAVEX.Common.Utilities.Utilities.LayoutUriFromCharacterization(Filepath, _Characterization.FrontLayoutImageName); }
        }

        public Uri BackLayoutImageUri
        {
            get { return Intel.NORLAVEX.Common.Utilities.Utilities.LayoutUriFromCharacterization(Filepath, _Characterization.BackLayoutImageName); }
        }

        #endregion

        #region Extra information

        public ObservableCollection<InformationElementViewModel> ExtraInfoElements { get; protected set; }

        public InformationElementViewModel SelectedExtraInfoElement
        {
            get { return _SelectedExtraInfoElement; }
            set
            {
                if (_SelectedExtraInfoElement != value)
                {
                    _SelectedExtraInfoElement = value;
                    NotifyPropertyChanged("SelectedExtraInfoElement");
                }
            }
        }

        public ICommand AddExtraInfoCommand { get; protected set; }
        public ICommand DeleteExtraInfoCommand { get; protected set; }

        private void AddExtraInfoElement(InformationElement element)
        {
            var vm = new InformationElementViewModel(element);
            // Any edit of an element marks the document changed.
            vm.PropertyChanged += (sender, args) => OnEdited("ExtraInfoElements");
            ExtraInfoElements.Add(vm);
        }

        private void DoAddExtraInfo(object param)
        {
            // The new element gets a unique name based on "Item" and an empty value, and is
            // selected.
            AddExtraInfoElement(new InformationElement() { ElementName = StringUtils.PickNewName(ExtraInfoElements.Select(x => x.ElementName), "Item"), ElementValue = "" });
            SelectedExtraInfoElement = ExtraInfoElements.Last();
            OnEdited("ExtraInfoElements");
        }

        private void DoDeleteExtraInfo(object param)
        {
            // Removing null does nothing, and the command's CanExecute requires a selection.
            ExtraInfoElements.Remove(SelectedExtraInfoElement);
            SelectedExtraInfoElement = null;
            OnEdited("ExtraInfoElements");
        }

        #endregion

        #region Use cases

        public ObservableCollection<PowerProfileUseCase> UseCases { get; protected set; }

        /// <summary>
        /// Selecting a use case shows one value row per thermal source.
        /// </summary>
        public PowerProfileUseCase SelectedUseCase
        {
            get { return _SelectedUseCase; }
            set
            {
                if (_SelectedUseCase != value)
                {
                    // A new selection rebuilds the value rows for the chosen use case.
                    _SelectedUseCase = value;
                    NotifyPropertyChanged("SelectedUseCase");
                    RefreshUseCaseValues();
                }
            }
        }

        /// <summary>
        /// The selected use case's value for each thermal source.
        /// </summary>
        public ObservableCollection<EditableUseCaseSource> UseCaseValues { get; protected set; }

        public EditableUseCaseSource SelectedUseCaseSource
        {
            get { return _SelectedUseCaseSource; }
            set
            {
                if (_SelectedUseCaseSource != value)
                {
                    _SelectedUseCaseSource = value;
                    NotifyPropertyChanged("SelectedUseCaseSource");
                }
            }
        }

        public SourceOption SelectedUCSourceOption
        {
            get { return _SelectedUCSourceOption; }
            set
            {
                if (_SelectedUCSourceOption != value)
                {
                    _SelectedUCSourceOption = value;
                    NotifyPropertyChanged("SelectedUCSourceOption");
                }
            }
        }

        public ICommand AddUseCaseCommand { get; protected set; }
        public ICommand DeleteUseCaseCommand { get; protected set; }
        public ICommand AddUCValueCommand { get; protected set; }
        public ICommand DeleteUCValueCommand { get; protected set; }
        public ICommand CopyUseCaseValuesCommand { get; protected set; }
        public ICommand PasteUseCaseValuesCommand { get; protected set; }

        /// <summary>
        /// Every use case's value for every thermal source, as CSV lines: a header of use-case
        /// names, then one block per source.
        /// </summary>
        public string CopyUseCaseValues()
        {
            // Only values whose name matches a current thermal source are copied, so values left
            // by removed or retyped sources are skipped.
            var converter = new UseCaseClipboardConverter();
            foreach (var useCase in UseCases)
                foreach (var ucs in useCase.UseCaseSources.Where(x => ThermalSources.Any(t => t.Name == x.Name)))
                    converter.AddEntry(useCase.Name, ucs);
            // Each generated row is joined with commas, and rows are joined with the platform
            // newline.
            return string.Join(Environment.NewLine, converter.GenerateCSVText().Select(x => string.Join(",", x)));
        }

        /// <summary>
        /// Sets use-case values from CSV lines as CopyUseCaseValues writes them; unknown use cases
        /// are added.
        /// </summary>
        public void PasteUseCaseValues(string text)
        {
            if (string.IsNullOrEmpty(text))
                return;

            // Accepts CRLF or LF line ends, drops blank lines, then splits each line on commas.
            var rows = text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Split(',')).ToList();
            // The converter fills a copy of the list; use cases it creates reach UseCases only
            // after it succeeds.
            var useCases = UseCases.ToList();
            try
            {
                new UseCaseClipboardConverter().FillFromCSV(Sources.ToList(), useCases, rows);
            }
            catch (Exception ex)
            {
                // On failure the error is shown and no new use cases are added.
                ShowError("Paste Use Case Values", ex.Message, ex);
                return;
            }
            foreach (var useCase in useCases.Except(UseCases).ToList())
                UseCases.Add(useCase);
            // The rows are rebuilt so the selected use case shows the pasted values.
            RefreshUseCaseValues();
            OnEdited("UseCases");
        }

        private void RefreshUseCaseValues()
        {
            // Clearing the rows also clears SelectedUseCaseSource, which belonged to the old rows.
            UseCaseValues.Clear();
            SelectedUseCaseSource = null;
            if (SelectedUseCase != null)
            {
                if (SelectedUseCase.UseCaseSources == null)
                    SelectedUseCase.UseCaseSources = new List<UseCaseSource>();
                foreach (var source in ThermalSources)
                {
                    // Example: with thermal sources A and B and a use case holding only A, B is
                    // added to the use case with value 0. Selecting a use case can therefore
                    // change it without marking the document changed.
                    var ucs = SelectedUseCase.UseCaseSources.FirstOrDefault(x => x.Name == source.Name);
                    if (ucs == null)
                    {
                        ucs = new UseCaseSource() { Name = source.Name, Value = 0 };
                        SelectedUseCase.UseCaseSources.Add(ucs);
                    }
                    var vm = new EditableUseCaseSource(ucs);
                    // Edits in a row mark the document changed.
                    vm.PropertyChanged += (sender, args) => OnEdited("UseCaseValues");
                    UseCaseValues.Add(vm);
                }
            }
            NotifyPropertyChanged("UseCaseValues");
        }

        private void DoAddUseCase(object param)
        {
            // The new use case has a unique name based on "Use Case" and a zero value for each
            // current thermal source.
            var useCase = new PowerProfileUseCase()
            {
                Name = StringUtils.PickNewName(UseCases.Select(x => x.Name), "Use Case"),
                UseCaseSources = ThermalSources.Select(x => new UseCaseSource() { Name = x.Name, Value = 0 }).ToList()
            };
            UseCases.Add(useCase);
            // Selecting it builds its value rows through the SelectedUseCase setter.
            SelectedUseCase = useCase;
            OnEdited("UseCases");
        }

        private void DoDeleteUseCase(object param)
        {
            // After removal the first remaining use case is selected, or none when the list is
            // empty.
            UseCases.Remove(SelectedUseCase);
            SelectedUseCase = UseCases.FirstOrDefault();
            OnEdited("UseCases");
        }

        /// <summary>
        /// Gives the selected source of the use case one more option (and so the options mode).
        /// </summary>
        private void DoAddUCValue(object param)
        {
            var ucs = SelectedUseCaseSource;
            ucs.EditMode = PowerProfileSourceEditMode.UserOptions;
            // The option name is unique among this source's options, based on "Option", with value
            // 0.
            var option = new SourceOption() { Name = StringUtils.PickNewName(ucs.Options.Select(x => x.Name), "Option"), Value = 0 };
            ucs.Options.Add(option);
            // Options is announced by hand because adding to it raises no notification here.
            ucs.NotifyPropertyChanged("Options");
            SelectedUCSourceOption = option;
            OnEdited("UseCaseValues");
        }

        private void DoDeleteUCValue(object param)
        {
            // CanExecute requires both selections; after removal, Options is announced by hand and
            // the option selection is cleared.
            SelectedUseCaseSource.Options.Remove(SelectedUCSourceOption);
            SelectedUseCaseSource.NotifyPropertyChanged("Options");
            SelectedUCSourceOption = null;
            OnEdited("UseCaseValues");
        }

        private static void SetClipboardText(string text)
        {
            // The WPF clipboard must be used from an STA thread, such as the UI thread.
            System.Windows.Clipboard.SetText(text);
        }

        private static string GetClipboardText()
        {
            // Returns null when the clipboard holds no text, which PasteUseCaseValues treats as
            // nothing to paste.
            return System.Windows.Clipboard.ContainsText() ? System.Windows.Clipboard.GetText() : null;
        }

        #endregion

        /// <summary>
        /// Announces an edit of the property and marks the characterization changed.
        /// </summary>
        private void OnEdited(string propertyName)
        {
            // The property is announced first, then HasChanges is set, and that change updates
            // EditorTitle through the constructor's handler.
            NotifyPropertyChanged(propertyName);
            HasChanges = true;
        }
    }
}
