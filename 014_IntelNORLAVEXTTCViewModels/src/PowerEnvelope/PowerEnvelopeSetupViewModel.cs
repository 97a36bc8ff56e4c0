/*
 * Edits the settings for a power envelope run and launches it. The settings object is the single
 * store: most properties read and write it directly, while the threshold rows wrap its threshold
 * entries and are copied back only on save. Choosing a characterization loads its use cases and
 * sensor names. These feed the use case pickers and the list of traces that can still get a
 * threshold. A calculation builds a calculator from the current values, runs it through AsyncCall
 * under a cancellable task, saves its results and then publishes them through Results and
 * PowerEnvelopeResultsReady.
 */
namespace Intel.NORLAVEX.TTC.ViewModels.PowerEnvelope
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Windows.Input;

    using Intel.NORLAVEX.Common.Commands;
    using Intel.NORLAVEX.Common.Extensions;
    using Intel.NORLAVEX.Common.Models;
    using Intel.NORLAVEX.Common.Utilities;
    using Intel.NORLAVEX.Common.ViewModels;
    using Intel.NORLAVEX.Framework;
    using Intel.NORLAVEX.TTC.Enums;
    using Intel.NORLAVEX.TTC.Interfaces.Characterization;
    using Intel.NORLAVEX.TTC.Interfaces.Engine;
    using Intel.NORLAVEX.TTC.Interfaces.PowerProfile;
    using Intel.NORLAVEX.TTC.Models;
    using Intel.NORLAVEX.TTC.Models.PowerEnvelope;

    /// <summary>
    /// The power envelope set-up page: baseline and workload use cases, the power sweep of the
    /// workload's range source and the thresholds whose time-to is calculated. The settings live
    /// in the folder's Settings.xml; the results are written beside it, in the "Results" folder.
    /// </summary>
    public class PowerEnvelopeSetupViewModel : ViewModelBase
    {
        #region Constants

        /// <summary>
        /// The folder, beside Settings.xml, that receives PowerEnvelopeResults.xml.
        /// </summary>
        public const string RESULTS_FOLDER_NAME = "Results";

        /// <summary>
        /// Thresholds that stand for every front or back skin point at once.
        /// </summary>
        public const string FRONT_SKIN_THRESHOLD = "FrontSkin";
        public const string BACK_SKIN_THRESHOLD = "BackSkin";

        #endregion

        #region Fields

        /// <summary>
        /// Shared with the threshold rows and the two segments; every edit on this page ends up in
        /// this object.
        /// </summary>
        private readonly PowerEnvelopeSettings _Settings;
        private ConfigFile _SelectedCharacterization;
        private ITransientCharacterization _Characterization;
        private List<IPowerProfileUseCase> _UseCases;
        private ICalculationEngine _SelectedEngine;
        private ObservableCollection<ICalculationEngine> _Engines;
        private bool _CalculationsInProgress;
        private PowerEnvelopeResults _Results;

        #endregion

        #region Constructor

        public PowerEnvelopeSetupViewModel(ConfigFile characterizationFile, PowerEnvelopeSettings settings)
        {
            // A null settings argument starts the page from a default settings object rather than
            // failing.
            _Settings = settings ?? new PowerEnvelopeSettings();

            // Each row wraps the settings' own entry, so editing a row changes that entry in
            // place.
            Thresholds = new ObservableCollection<ThresholdViewModel>(_Settings.Thresholds.Select(x => new ThresholdViewModel(x)));
            AvailableSensors = new List<string>();

            AddThreshold = new DelegateCommand(DoAddThreshold, param => true);
            RemoveThreshold = new DelegateCommand(DoRemoveThreshold, param => true);
            // Save is enabled only while HasChanges is set, whether by tracking or by the add and
            // remove handlers.
            SaveCommand = new DelegateCommand(DoSave, param => HasChanges);

            // Assigned after Thresholds and AvailableSensors exist, because the setter ends in
            // UpdateAvailableSensors, which reads Thresholds. It also runs before EnableTracking
            // is called.
            SelectedCharacterization = characterizationFile;

            EnableTracking();
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when a calculation has finished and its results are saved.
        /// </summary>
        public event EventHandler PowerEnvelopeResultsReady;

        #endregion

        #region Properties

        [IgnoreChanges]
        public ITaskManager TaskMgr { get; set; }

        /// <summary>
        /// The Settings.xml this page edits.
        /// </summary>
        [IgnoreChanges]
        public string FileName { get; set; }

        /// <summary>
        /// The folder the results of a calculation are saved in.
        /// </summary>
        public string ResultsFolder
        {
            get { return Path.Combine(Path.GetDirectoryName(FileName), RESULTS_FOLDER_NAME); }
        }

        /// <summary>
        /// Setting it reads the characterization again, relinks the settings' use cases to it
        /// and refreshes the sensors offered for thresholds.
        /// </summary>
        [IgnoreChanges]
        public ConfigFile SelectedCharacterization
        {
            get { return _SelectedCharacterization; }
            set
            {
                _SelectedCharacterization = value;
                // With no characterization file, or none read from it, the use case list becomes
                // empty instead of null, so UseCases can always be enumerated.
                _Characterization = value != null ? value.GetCharacterization() : null;
                _UseCases = _Characterization != null ? _Characterization.GetPowerProfileUseCases() : new List<IPowerProfileUseCase>();
                if (_Characterization != null)
                {
                    // Skipped when there is no characterization, so the settings keep whatever use
                    // case references they already had.
                    _Settings.UpdateReferences(_Characterization);
                    // The relinked use cases are the characterization's own instances, so the
                    // combo boxes find them in UseCases.
                    _Settings.BaselineUseCase.SelectedUseCase = _UseCases.FirstOrDefault(x => x.Name == _Settings.BaselineUseCase.SelectedUseCaseName);
                    // This sets SelectedUseCase directly rather than through ApplyUseCase, so the
                    // segment's source values loaded from the settings are not reset. A saved name
                    // that no use case has gives null here.
                    _Settings.WorkloadUseCase.SelectedUseCase = _UseCases.FirstOrDefault(x => x.Name == _Settings.WorkloadUseCase.SelectedUseCaseName);
                }
                NotifyPropertyChanged("SelectedCharacterization");
                NotifyPropertyChanged("UseCases");
                NotifyPropertyChanged("BaselineUseCase");
                NotifyPropertyChanged("WorkloadUseCase");
                // Runs even when the characterization is null, which clears the offered sensors
                // down to an empty list.
                UpdateAvailableSensors();
            }
        }

        [IgnoreChanges]
        public List<IPowerProfileUseCase> UseCases
        {
            get { return _UseCases; }
        }

        public IPowerProfileUseCase BaselineUseCase
        {
            get { return _Settings.BaselineUseCase.SelectedUseCase; }
            set
            {
                // Only a different instance triggers ApplyUseCase, which resets every source of
                // the segment; re-selecting the same use case keeps the user's values.
                if (value != _Settings.BaselineUseCase.SelectedUseCase)
                {
                    _Settings.BaselineUseCase.ApplyUseCase(value);
                    NotifyPropertyChanged("BaselineUseCase");
                }
            }
        }

        /// <summary>
        /// Choosing the workload also chooses the sweep source: its source given as a range.
        /// </summary>
        public IPowerProfileUseCase WorkloadUseCase
        {
            get { return _Settings.WorkloadUseCase.SelectedUseCase; }
            set
            {
                if (value != _Settings.WorkloadUseCase.SelectedUseCase)
                {
                    _Settings.WorkloadUseCase.ApplyUseCase(value);
                    // The first source whose edit mode is ValueRange becomes the sweep source. If
                    // the workload has no such source, or is null, SweepSource keeps its previous
                    // value.
                    var range = value == null ? null : value.GetUseCaseSources().FirstOrDefault(x => x.GetEditMode(true) == PowerProfileSourceEditMode.ValueRange);
                    if (range != null)
                    {
                        SweepSource = range.Name;
                    }
                    NotifyPropertyChanged("WorkloadUseCase");
                }
            }
        }

        public IPowerProfileSegment BaselineSegment
        {
            get { return _Settings.BaselineUseCase; }
        }

        public IPowerProfileSegment WorkloadSegment
        {
            get { return _Settings.WorkloadUseCase; }
        }

        /// <summary>
        /// The source whose power is swept.
        /// </summary>
        public string SweepSource
        {
            get { return _Settings.SweepSource; }
            set
            {
                if (_Settings.SweepSource != value)
                {
                    _Settings.SweepSource = value;
                    NotifyPropertyChanged("SweepSource");
                }
            }
        }

        public double SweepLowerLimit
        {
            get { return _Settings.SweepLowerLimit; }
            set
            {
                // Each limit setter also notifies SweepPowerIncrement, because that value is
                // derived from both limits and the step count and has no setter of its own.
                if (_Settings.SweepLowerLimit != value)
                {
                    _Settings.SweepLowerLimit = value;
                    NotifyPropertyChanged("SweepLowerLimit");
                    NotifyPropertyChanged("SweepPowerIncrement");
                }
            }
        }

        public double SweepUpperLimit
        {
            get { return _Settings.SweepUpperLimit; }
            set
            {
                if (_Settings.SweepUpperLimit != value)
                {
                    _Settings.SweepUpperLimit = value;
                    NotifyPropertyChanged("SweepUpperLimit");
                    NotifyPropertyChanged("SweepPowerIncrement");
                }
            }
        }

        public int SweepStepCount
        {
            get { return _Settings.SweepStepCount; }
            set
            {
                if (_Settings.SweepStepCount != value)
                {
                    _Settings.SweepStepCount = value;
                    NotifyPropertyChanged("SweepStepCount");
                    NotifyPropertyChanged("SweepPowerIncrement");
                }
            }
        }

        /// <summary>
        /// Power added by each sweep step, e.g. 0 to 10 W in 5 steps gives 2 W.
        /// </summary>
        [IgnoreChanges]
        public double SweepPowerIncrement
        {
            // For example, 2 to 12 W in 4 steps gives (12 - 2) / 4 = 2.5 W.
            // CanCalculatePowerEnvelope requires a step count above 0 before a run.
            get { return (SweepUpperLimit - SweepLowerLimit) / SweepStepCount; }
        }

        public ObservableCollection<ThresholdViewModel> Thresholds { get; protected set; }

        /// <summary>
        /// The traces that can still get a threshold; filled by UpdateAvailableSensors.
        /// </summary>
        [IgnoreChanges]
        public IEnumerable<string> AvailableSensors { get; protected set; }

        [IgnoreChanges]
        public ObservableCollection<ICalculationEngine> Engines
        {
            get { return _Engines; }
            set
            {
                if (_Engines != value)
                {
                    _Engines = value;
                    NotifyPropertyChanged("Engines");
                }
            }
        }

        [IgnoreChanges]
        public ICalculationEngine SelectedEngine
        {
            get { return _SelectedEngine; }
            set
            {
                if (_SelectedEngine != value)
                {
                    _SelectedEngine = value;
                    NotifyPropertyChanged("SelectedEngine");
                }
            }
        }

        [IgnoreChanges]
        public bool CalculationsInProgress
        {
            get { return _CalculationsInProgress; }
            set
            {
                if (_CalculationsInProgress != value)
                {
                    _CalculationsInProgress = value;
                    NotifyPropertyChanged("CalculationsInProgress");
                }
            }
        }

        /// <summary>
        /// The results of the last calculation.
        /// </summary>
        [IgnoreChanges]
        public PowerEnvelopeResults Results
        {
            get { return _Results; }
            set
            {
                if (_Results != value)
                {
                    _Results = value;
                    NotifyPropertyChanged("Results");
                }
            }
        }

        public ICommand AddThreshold { get; protected set; }

        public ICommand RemoveThreshold { get; protected set; }

        public ICommand SaveCommand { get; protected set; }

        #endregion

        #region Public Methods

        public override void Refresh()
        {
        }

        /// <summary>
        /// Offers every sensor and thermal source, and the front and back skin as a whole, that
        /// has no threshold yet.
        /// </summary>
        public void UpdateAvailableSensors()
        {
            var names = new List<string>();
            if (_Characterization != null)
            {
                names.AddRange(_Characterization.ThermalSensorNames);
                names.AddRange(_Characterization.ThermalSourceNames);
                if (_Characterization.FrontSkinPointNames.Count > 0)
                    names.Add(FRONT_SKIN_THRESHOLD);
                if (_Characterization.BackSkinPointNames.Count > 0)
                    names.Add(BACK_SKIN_THRESHOLD);
            }

            // Except drops every name that already has a threshold and also collapses duplicate
            // names. For example, a sensor listed both as a thermal sensor and as a thermal source
            // is offered once.
            AvailableSensors = names.Except(Thresholds.Select(x => x.ThresholdName)).ToList();
            NotifyPropertyChanged("AvailableSensors");
        }

        /// <summary>
        /// True when there is something to sweep and a threshold to sweep it against.
        /// </summary>
        public bool? CanCalculatePowerEnvelope()
        {
            // All conditions must hold, and the limits must differ: equal lower and upper limits
            // refuse the run. The method never returns null even though its type allows it.
            return !CalculationsInProgress && _Characterization != null && SelectedEngine != null
                && BaselineUseCase != null && WorkloadUseCase != null && !string.IsNullOrEmpty(SweepSource)
                && SweepStepCount > 0 && SweepUpperLimit > SweepLowerLimit && Thresholds.Count > 0;
        }

        /// <summary>
        /// Sweeps the workload's sweep source with 013's calculator and the selected engine,
        /// saves the results in ResultsFolder and raises PowerEnvelopeResultsReady.
        /// </summary>
        public void CalculatePowerEnvelope()
        {
            // The thresholds are converted into calculator objects here, before the asynchronous
            // call starts, so later edits to the rows do not reach a running calculation.
            var calculator = new PowerEnvelopeCalculatorV2
            {
                Characterization = _Characterization,
                Thresholds = Thresholds.Select(x => CreateThreshold(x)).ToList(),
                SweepSource = SweepSource,
                SweepLowerLimit = SweepLowerLimit,
                SweepUpperLimit = SweepUpperLimit,
                SweepStepCount = SweepStepCount,
                AmbientTemperature = _Settings.AmbientTemperature,
                BaselineSegment = BaselineSegment,
                WorkloadSegment = WorkloadSegment,
                CalculationEngine = SelectedEngine,
                BaseDirectory = ResultsFolder
            };

            // Cancelling the task only raises the calculator's CancelPending flag. The work
            // delegate below treats a UserCancelledException as an empty result.
            var task = new Task("Power Envelope Calculations", "Power Envelope Calculations")
            {
                CancelCommand = tsk => { calculator.CancelPending = true; }
            };
            // The task manager is optional; without one the calculation still runs, just with no
            // task entry to cancel it from.
            if (TaskMgr != null)
                TaskMgr.AddTask(task);

            // Set before starting, so CanCalculatePowerEnvelope refuses a second run until one of
            // the completion delegates clears it.
            CalculationsInProgress = true;
            AsyncCall(null, "Error calculating the power envelope", () =>
                {
                    try
                    {
                        calculator.SyncCalculatePowerEnvelope();
                    }
                    catch (UserCancelledException)
                    {
                        // A cancelled run returns null, which the completion delegate treats the
                        // same as having no results.
                        return null;
                    }
                    var results = calculator.FinalEnvelopeResults;
                    // The results are saved inside the work delegate, so by the time
                    // PowerEnvelopeResultsReady is raised they are already written.
                    if (results != null)
                        results.Save();
                    return results;
                }, results =>
                {
                    // Both completion delegates finish the task and clear the in-progress flag, so
                    // the page is usable again whether the run succeeded or failed.
                    task.Finish();
                    CalculationsInProgress = false;
                    // On cancellation or an empty result, the previous Results stay in place and
                    // no event is raised.
                    if (results == null)
                        return;
                    Results = results;
                    if (PowerEnvelopeResultsReady != null)
                        PowerEnvelopeResultsReady(this, EventArgs.Empty);
                }, error =>
                {
                    task.Finish();
                    CalculationsInProgress = false;
                    // The error is handed back to AsyncCall unchanged, after the task bookkeeping
                    // is done.
                    return error;
                });
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Lists the engines found beside the application, preselecting "Thermal Resistance V2".
        /// </summary>
        protected override void DoLoad()
        {
            var types = FileUtilities.FindApplicationImplementations(typeof(ICalculationEngine));
            // Each found type is created through its parameterless constructor; a type that does
            // not yield an ICalculationEngine leaves a null entry in the list.
            Engines = types.Select(type => Activator.CreateInstance(type) as ICalculationEngine).ToObservableCollection();
            // An engine chosen before loading is kept. Otherwise the named engine is preferred,
            // then the first one, and null if none were found.
            if (SelectedEngine == null)
                SelectedEngine = Engines.FirstOrDefault(x => x.Name == "Thermal Resistance V2") ?? Engines.FirstOrDefault();
        }

        protected override void EnableChildTracking()
        {
            // The two segments and the threshold rows are registered so that edits inside them
            // take part in change tracking, not only edits to this page's own properties.
            EnableChildTracking(new ObservableObject[] { _Settings.BaselineUseCase, _Settings.WorkloadUseCase });
            EnableChildTracking(Thresholds);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The calculator's threshold for a row: the trace type comes from the characterization,
        /// the skin as a whole stands for all of its points.
        /// </summary>
        private PowerEnvelopeThreshold CreateThreshold(ThresholdViewModel row)
        {
            TransientTraceType traceType;
            // The two skin names are not real traces, so they map to the point-list trace types.
            // Any other name is looked up in the characterization, and an unknown name falls back
            // to ThermalSensors.
            if (row.ThresholdName == FRONT_SKIN_THRESHOLD)
                traceType = TransientTraceType.FrontSkinPoints;
            else if (row.ThresholdName == BACK_SKIN_THRESHOLD)
                traceType = TransientTraceType.BackSkinPoints;
            else
                traceType = _Characterization.FindTraceType(row.ThresholdName) ?? TransientTraceType.ThermalSensors;

            return new PowerEnvelopeThreshold(row.ThresholdName)
            {
                TraceType = traceType,
                ThresholdTemperature = row.Threshold
            };
        }

        /// <summary>
        /// Adds a threshold for the named trace, starting from the characterization's limit for
        /// it when one is given ("Display T Max", "Back T Max", the trace's own name or "Soc Tj
        /// Max").
        /// </summary>
        private void DoAddThreshold(object param)
        {
            var name = param as string;
            // Empty names and names that already have a row are ignored, so each trace has at most
            // one threshold.
            if (string.IsNullOrEmpty(name) || Thresholds.Any(x => x.ThresholdName == name))
                return;

            var limits = _Characterization != null ? _Characterization.GetInformationElements() : new Dictionary<string, string>();
            // For example, "FrontSkin" looks up only "Display T Max". A sensor named "CPU" tries
            // "CPU" first and then "Soc Tj Max".
            var keys = name == FRONT_SKIN_THRESHOLD ? new[] { "Display T Max" }
                     : name == BACK_SKIN_THRESHOLD ? new[] { "Back T Max" }
                     : new[] { name, "Soc Tj Max" };
            double value = 0;
            // FirstOrDefault stops at the first key that both exists and parses, so value holds
            // that key's number. If a present key fails to parse, TryParse sets value to 0 and the
            // search moves on to the next key.
            var key = keys.FirstOrDefault(x => limits.ContainsKey(x) && double.TryParse(limits[x], out value));

            // With no usable limit, the threshold starts at 0 and is left for the user to set.
            var row = new ThresholdViewModel(new PowerEnvelopeSensorInformation { SensorName = name, Threshold = key != null ? value : 0 });
            Thresholds.Add(row);
            // A row added after construction is registered for tracking on its own; the removal
            // handler unregisters a row the same way.
            ObservableObject.EnableTracking(new[] { row }, this);
            // HasChanges is set explicitly, because changing the collection itself does not set it
            // here; this is what enables Save.
            HasChanges = true;
            // Refreshing removes the new name from AvailableSensors; after a removal, the same
            // call offers the name again.
            UpdateAvailableSensors();
        }

        private void DoRemoveThreshold(object param)
        {
            // A parameter that is not a string is compared as null, so it only matches a row whose
            // name is null.
            var row = Thresholds.FirstOrDefault(x => x.ThresholdName == param as string);
            if (row == null)
                return;

            Thresholds.Remove(row);
            ObservableObject.DisableTracking(new[] { row }, this);
            HasChanges = true;
            UpdateAvailableSensors();
        }

        /// <summary>
        /// Writes the settings, thresholds included, to FileName.
        /// </summary>
        private void DoSave(object param)
        {
            // Rows added or removed change only Thresholds, so the list is rebuilt from the rows'
            // models before writing.
            _Settings.Thresholds = Thresholds.Select(x => x.Model).ToList();
            try
            {
                _Settings.ToXml(FileName);
            }
            catch (Exception ex)
            {
                // Returning here skips ClearHasChanges, so the page stays marked as changed and
                // Save remains enabled after a failed write.
                ShowError("Error saving power envelope settings", ex.Message, ex);
                return;
            }
            // Reached only after a successful write; this disables Save until the next edit.
            ClearHasChanges();
        }

        #endregion
    }
}
