/*
 * Computes a power envelope by sweeping one workload power source from SweepLowerLimit to
 * SweepUpperLimit in SweepStepCount equal steps and testing each level against registered
 * temperature thresholds. CalculatePowerEnvelope runs the work on a BackgroundWorker. It first
 * writes baseline and workload profiles into a SteadyState folder and projects steady-state
 * temperatures for each threshold across the whole sweep, which yields each threshold's maximum
 * sustainable power. It then walks the levels in order: a level breaching no threshold only
 * extends the sustained traces, while a breached level gets its own profile folder and a transient
 * engine run through EnvelopeThresholdPolicyManager. Results accumulate in PendingEnvelopeResults,
 * are saved, and become FinalEnvelopeResults when the run completes.
 */
#region Using Directives

using Intel.NORLAVEX.Common;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.TTC.Enums;
using Intel.NORLAVEX.TTC.Interfaces;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.TTC.Interfaces.Engine;
using Intel.NORLAVEX.TTC.Interfaces.PowerProfile;
using Intel.NORLAVEX.TTC.Interfaces.Results;
using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement;
using Intel.NORLAVEX.TTC.Models.PowerProfile;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using Intel.NORLAVEX.Common.Extensions;

#endregion

namespace Intel.NORLAVEX.TTC.Models.PowerEnvelope
{
    /// <summary>
    /// Raises PropertyChanged for its status properties; the setters run on whichever thread
    /// assigns them, including the background worker during a run.
    /// </summary>
    public class PowerEnvelopeCalculator : INotifyPropertyChanged
    {
        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Raises the event synchronously on the calling thread, and skips it when no handler is
        /// attached.
        /// </summary>
        protected void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
                PropertyChanged(this, e);
            }
        }

        #endregion

        #region Member variables

        /// <summary>
        /// CharacterizationFile, CalculationEngine, BaseDirectory, both segments and the sweep
        /// fields are all dereferenced during a run without null checks, so they must be set before
        /// CalculatePowerEnvelope.
        /// </summary>
        public ConfigFile CharacterizationFile;
        /// <summary>
        /// Overwritten from CharacterizationFile at the start of each run, so a value a caller
        /// assigns here does not survive into the calculation.
        /// </summary>
        public ITransientCharacterization Characterization;
        public IPowerProfileSegment BaselineSegment;
        public string BaselineUseCaseName;
        public IPowerProfileSegment WorkloadSegment;
        public string WorkloadUseCaseName;
        public ICalculationEngine CalculationEngine;

        /// <summary>
        /// Name of the workload source whose value is swept; it must equal a source name exactly,
        /// or CopyModifiedSegment throws.
        /// </summary>
        public string SweepSource;

        public double SweepLowerLimit;
        public double SweepUpperLimit;
        public int SweepStepCount;
        public double SweepIncrement;

        private const string BASELINE_PROFILE_DEFINITION_FILENAME = "baseline_profile.xml";
        private const string BASELINE_PROFILE_FILENAME = "baseline_profile.csv";

        private const string STEP_PROFILE_DEFINITION_FILENAME = "workload_profile.xml";
        private const string STEP_PROFILE_FILENAME = "workload_profile.csv";
        private const string STEP_CALCULATED_RESULTS_FILENAME = "results.csv";

        private const string ENVELOPE_RESULTS_FILENAME = "PowerEnvelopeResults.xml";
        private const string ENVELOPE_PLOTTED_RESULTS_FILENAME = "PowerEnvelopeResults.csv";

        /// <summary>
        /// When false, each transient step folder is deleted after its run and its name is not
        /// added to SubDirectories.
        /// </summary>
        public bool SaveSweepRuns;

        private bool _calculationsInProgress;
        private string _calculationState;
        private bool _cancelPending;
        private double _currentSweepPowerLevel;
        private double _skinLimitedOperationLevel;

        public string BaseDirectory;
        protected DirectoryInfo BaseDirHandle;
        protected DirectoryInfo CurrentStepDirHandle;
        protected DirectoryInfo SteadyStateFolder;

        public string CurrentProfileDefinitionPath;
        public string CurrentProfilePath;
        public string CurrentCalculatedResultsPath;

        /// <summary>
        /// Holds the exception from the last background run; AsyncCall treats any non-null value at
        /// completion as failure.
        /// </summary>
        public Exception ServiceException;

        #endregion

        #region Constructor

        /// <summary>
        /// Initialize runs while the sweep limits are still 0, so the power-level properties start
        /// at 0. The self-subscription routes CancelPending changes to the engine.
        /// </summary>
        public PowerEnvelopeCalculator()
        {
            Initialize();

            PropertyChanged += PowerEnvelopeCalculatorPropertyChanged;
        }

        #endregion

        #region Properties

        public bool CalculationsInProgress
        {
            get { return _calculationsInProgress; }
            set
            {
                if (_calculationsInProgress != value)
                {
                    _calculationsInProgress = value;
                    NotifyPropertyChanged("CalculationsInProgress");
                }
            }
        }

        public string CalculationState
        {
            get { return _calculationState; }
            set
            {
                if (_calculationState != value)
                {
                    _calculationState = value;
                    NotifyPropertyChanged("CalculationState");
                }
            }
        }

        public bool CancelPending
        {
            get { return _cancelPending; }
            set
            {
                if (_cancelPending != value)
                {
                    _cancelPending = value;
                    NotifyPropertyChanged("CancelPending");
                }
            }
        }

        /// <summary>
        /// A change of 0.00001 or less is dropped entirely, not just left unannounced: assigning
        /// 5.000005 over 5.0 keeps 5.0.
        /// </summary>
        public double CurrentSweepPowerLevel
        {
            get { return _currentSweepPowerLevel; }
            set
            {
                if (Math.Abs(_currentSweepPowerLevel - value) > 0.00001)
                {
                    _currentSweepPowerLevel = value;
                    NotifyPropertyChanged("CurrentSweepPowerLevel");
                }
            }
        }

        /// <summary>
        /// Uses the same tolerance. During a run it holds the next step's level, which on the last
        /// step lies one increment above SweepUpperLimit.
        /// </summary>
        public double SkinLimitedOperationLevel
        {
            get { return _skinLimitedOperationLevel; }
            set
            {
                if (Math.Abs(_skinLimitedOperationLevel - value) > 0.00001)
                {
                    _skinLimitedOperationLevel = value;
                    NotifyPropertyChanged("SkinLimitedOperationLevel");
                }
            }
        }

        private string _currentCalculationTimeStep;
        public string CurrentCalculationTimeStep
        {
            get { return _currentCalculationTimeStep; }
            set
            {
                if (_currentCalculationTimeStep != value)
                {
                    _currentCalculationTimeStep = value;
                    NotifyPropertyChanged("CurrentCalculationTimeStep");
                }
            }
        }

        private PowerEnvelopeResults _pendingEnvelopeResults;
        /// <summary>
        /// Compared by reference, so assigning a different instance always notifies, even when its
        /// content is equal.
        /// </summary>
        public PowerEnvelopeResults PendingEnvelopeResults
        {
            get { return _pendingEnvelopeResults; }
            set
            {
                if (!ReferenceEquals(_pendingEnvelopeResults, value))
                {
                    _pendingEnvelopeResults = value;
                    NotifyPropertyChanged("PendingEnvelopeResults");
                }
            }
        }

        private PowerEnvelopeResults _finalEnvelopeResults;
        public PowerEnvelopeResults FinalEnvelopeResults
        {
            get { return _finalEnvelopeResults; }
            set
            {
                if (!ReferenceEquals(_finalEnvelopeResults, value))
                {
                    _finalEnvelopeResults = value;
                    NotifyPropertyChanged("FinalEnvelopeResults");
                }
            }
        }

        #endregion

        private ConfigFile CurrentProfileConfigFile;
        private IPowerProfile CurrentProfile;

        public Dictionary<TransientTraceType, ProjectedSteadyStateTemps> ProjectedSteadyStates;
        /// <summary>
        /// Filled through AddThreshold. During a run each entry receives its projected temps and
        /// MaxSustainablePowerLevel, and its TrackSteadyStateTempOnly flag is rewritten on every
        /// breached step.
        /// </summary>
        public List<PowerEnvelopeThreshold> Thresholds;

        /// <summary>
        /// Formats the step with the invariant culture, so the shown number does not depend on the
        /// user's locale.
        /// </summary>
        private void CalculationEngineTimeChanged(object sender, ICalculationProgressEventArgs args)
        {
            CurrentCalculationTimeStep = args.Step.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Same increment SweepStepToPowerLevel uses; limits 2 and 10 with 4 steps give 2. A
        /// SweepStepCount of 0 gives Infinity or NaN from double division instead of an exception.
        /// </summary>
        public double SweepPowerIncrement => (SweepUpperLimit - SweepLowerLimit) / SweepStepCount;

        #region Public methods

        /// <summary>
        /// Resets per-run state, including a fresh PendingEnvelopeResults and an empty Thresholds
        /// list, so thresholds must be added again afterwards. A run started without it keeps
        /// writing into the previous results and threshold objects.
        /// </summary>
        public void Initialize()
        {
            Thresholds = new List<PowerEnvelopeThreshold>();

            ProjectedSteadyStates = new Dictionary<TransientTraceType, ProjectedSteadyStateTemps>();

            PendingEnvelopeResults = new PowerEnvelopeResults();

            FinalEnvelopeResults = null;

            BaseDirHandle = null;

            CurrentStepDirHandle = null;

            SteadyStateFolder = null;

            ServiceException = null;

            CurrentProfileConfigFile = null;

            CurrentProfile = null;

            // Reads SweepLowerLimit as it is now, so calling this after setting the sweep starts
            // the status properties at the lower limit.
            CurrentSweepPowerLevel = SweepLowerLimit;

            SkinLimitedOperationLevel = SweepLowerLimit;
        }

        #region CalculatePowerEnvelope

        /// <summary>
        /// Returns at once while the work runs on a BackgroundWorker. OnCompletion runs after
        /// success or user cancellation, but not when ServiceException is set.
        /// </summary>
        public void CalculatePowerEnvelope(Action OnCompletion = null)
        {
            AsyncCall(
                waitMessage: null,
                errorMessage: "Error running calculations",
                serviceCallFunction: () =>
                {
                    try
                    {
                        // Both catches below return null rather than rethrow, so AsyncCall's own
                        // catch is not reached and failure is signalled only through
                        // ServiceException.
                        ServiceException = null;

                        CancelPending = false;

                        PowerEnvelopeResults res = AsyncCalculatePowerEnvelope();

                        return res;
                    }
                    catch (UserCancelledException)
                    {
                        // Cancellation is not a failure: ServiceException stays null, so the
                        // completion action runs with null and FinalEnvelopeResults becomes null.
                        CancelPending = false;

                        return null;
                    }
                    catch (Exception ex)
                    {
                        ServiceException = ex;

                        return null; // Just in case no fault exception is thrown
                    }
                },
                completionAction: results =>
                {
                    // On success this is the same PendingEnvelopeResults instance the run filled.
                    FinalEnvelopeResults = results;

                    CalculationsInProgress = false;

                    if (OnCompletion != null)
                        OnCompletion();
                },
                errorFunction: delegate (Exception error)
                {
                    // AsyncCall ignores the returned exception; callers read the failure from
                    // ServiceException.
                    CalculationsInProgress = false;

                    return error;
                }
            );
        }

        #endregion

        #region AddThreshold

        /// <summary>
        /// Uses ordinal, case-sensitive equality across all trace types, and returns null when no
        /// name matches.
        /// </summary>
        private PowerEnvelopeThreshold GetThresholdByName(string thresholdName)
        {
            return Thresholds.FirstOrDefault(t => t.ThresholdName == thresholdName);
        }

        /// <summary>
        /// Throws InvalidDataException when the name already exists under any trace type. The
        /// sensor names are copied into a HashSet, so repeated names collapse to one.
        /// </summary>
        public void AddThreshold(TransientTraceType traceType, string thresholdName, double thresholdValue,
            List<string> sensorNames)
        {
            if (GetThresholdByName(thresholdName) != null)
                throw new InvalidDataException(
                    "Duplicate threshold name - name may have been reused from another trace type");

            PowerEnvelopeThreshold newThreshold = new PowerEnvelopeThreshold(thresholdName)
            {
                ThresholdTemperature = thresholdValue,
                ThresholdTraces = new HashSet<string>(sensorNames),
                TraceType = traceType
            };

            Thresholds.Add(newThreshold);
        }

        #endregion

        #endregion // Public methods

        #region Private methods

        /// <summary>
        /// CreateSubdirectory also succeeds when SteadyState already exists, so a rerun into the
        /// same BaseDirectory reuses it. The folder stays CurrentStepDirHandle until the first
        /// breached step replaces it.
        /// </summary>
        private DirectoryInfo MakeSteadyStateFolder()
        {
            string sweepStepString = "SteadyState";

            var folder = BaseDirHandle.CreateSubdirectory(sweepStepString);

            CurrentStepDirHandle = folder;

            return folder;
        }

        /// <summary>
        /// Writes the unchanged baseline segment as an XML definition and a CSV in the SteadyState
        /// folder, then loads the CSV back as a profile; SteadyStateFolder must be set first.
        /// </summary>
        private IPowerProfile MakeBaselineSteadyStateProfileTemplate()
        {
            #region Create baseline profile

            var profileDefinitionPath = Path.Combine(SteadyStateFolder.FullName, BASELINE_PROFILE_DEFINITION_FILENAME);
            var profilePath = Path.Combine(SteadyStateFolder.FullName, BASELINE_PROFILE_FILENAME);

            var segs = new List<IPowerProfileSegment>();
            segs.Add(BaselineSegment);

            PowerProfileDefinition basePowerProfileDefinition = new PowerProfileDefinition
            {
                SelectedCharacterizationName = CharacterizationFile.Name,
                PowerProfileSegments = segs
            };

            basePowerProfileDefinition.Save(profileDefinitionPath);
            
            basePowerProfileDefinition.ExportToCsv(profilePath, Characterization);
            
            ConfigFile profileConfig = new ConfigFile
            {
                Location = profilePath
            };

            #endregion

            return profileConfig.GetPowerProfile(reload: false);
        }

        /// <summary>
        /// Like the baseline template, but with the sweep source replaced. CopyModifiedSegment
        /// throws here, before any transient run, if that source is missing. The sweep value placed
        /// here is overwritten on every row GenerateWorkloadSweepRows derives, while the other
        /// sources keep their workload values.
        /// </summary>
        private IPowerProfile MakeWorkloadSteadyStateProfileTemplate()
        {
            #region Create workload profile

            var profileDefinitionPath = Path.Combine(SteadyStateFolder.FullName, STEP_PROFILE_DEFINITION_FILENAME);
            var profilePath = Path.Combine(SteadyStateFolder.FullName, STEP_PROFILE_FILENAME);
            CurrentCalculatedResultsPath = Path.Combine(SteadyStateFolder.FullName, STEP_CALCULATED_RESULTS_FILENAME);

            IPowerProfileSegment modifiedSegment = CopyModifiedSegment(
                WorkloadSegment,
                SweepSource,
                SkinLimitedOperationLevel);

            List<IPowerProfileSegment> segs = new List<IPowerProfileSegment>();
            segs.Add(modifiedSegment);

            PowerProfileDefinition stepPowerProfileDefinition = new PowerProfileDefinition
            {
                SelectedCharacterizationName = CharacterizationFile.Name,
                PowerProfileSegments = segs
            };

            stepPowerProfileDefinition.Save(profileDefinitionPath);
            
            stepPowerProfileDefinition.ExportToCsv(profilePath, Characterization);

            ConfigFile profileConfig = new ConfigFile
            {
                Location = profilePath
            };

            #endregion

            return profileConfig.GetPowerProfile(reload: false);
        }

        /// <summary>
        /// The level for step i is Lower + i·(Upper − Lower)/StepCount. With 2, 10 and 4 steps,
        /// steps 0, 3 and 4 give 2, 8 and 10, and step 5, used for SkinLimitedOperationLevel, gives
        /// 12.
        /// </summary>
        private double SweepStepToPowerLevel(int sweepStep)
        {
            return ((SweepUpperLimit - SweepLowerLimit) / SweepStepCount) * sweepStep + SweepLowerLimit;
        }

        private IPowerProfileRow[] GenerateWorkloadSweepRows()
        {
            // One slot per level, for steps 0 to SweepStepCount inclusive, matching the loop bound
            // below.
            IPowerProfileRow[] rows = new IPowerProfileRow[SweepStepCount + 1];

            IPowerProfile stepProfileTemplate = MakeWorkloadSteadyStateProfileTemplate();
            
            // One template row is changed on each pass. The array stores what Copy returns right
            // after the change, not initialRow itself, which the next pass changes again.
            IPowerProfileRow initialRow = stepProfileTemplate.GetRow(0);
            
            for (var sweepStepCount = 0; sweepStepCount <= SweepStepCount; sweepStepCount++)
            {
                // Same formula as SweepStepToPowerLevel, so row index k and sweep step k mean the
                // same power level; CalculateSteadyStateTemps and the main loop rely on that.
                double sweepStepLevel = ((SweepUpperLimit - SweepLowerLimit)/SweepStepCount)*sweepStepCount +
                                          SweepLowerLimit;

                initialRow.SetSourceValue(SweepSource, sweepStepLevel);

                rows[sweepStepCount] = initialRow.Copy();
            }

            return rows;
        }

        /// <summary>
        /// Makes one engine call per threshold, row and component trace, so the cost grows with all
        /// three. Each threshold gets a fresh ProjectedSteadyStateTemps on the same sweep grid,
        /// replacing any from an earlier run.
        /// </summary>
        private void CalculateSteadyStateTemps(IPowerProfileRow[] rows)
        {
            foreach (var threshold in Thresholds)
            {
                var projectedTemps = new ProjectedSteadyStateTemps(
                    threshold.ThresholdName,
                    SweepSource,
                    SweepLowerLimit,
                    SweepUpperLimit,
                    SweepStepCount,
                    threshold.ThresholdTraces);

                threshold.ProjectedSteadyState = projectedTemps;

                for (var rowCount = 0; rowCount < rows.Count(); rowCount++)
                {
                    foreach (var trace in threshold.ProjectedSteadyState.Components)
                    {
                        double steadyTemp = CalculationEngine.CalculateSteadyStateTemperatureForTrace(
                            Characterization, threshold.TraceType, trace, rows[rowCount]);

                        threshold.ProjectedSteadyState.SetTemperature(rowCount, trace, steadyTemp);
                    }
                }

                // Must be set before the sweep loop, because FindPassedThresholdsAtSweepStep
                // compares step levels against this value.
                threshold.MaxSustainablePowerLevel =
                    threshold.ProjectedSteadyState.FindMaximumSustainablePowerLevel(threshold.ThresholdTemperature);
            }
        }

        #region SetSustainedTraces

        /// <summary>
        /// Skips SlowVarying and MSPausePulse thresholds. For each other threshold, stores the
        /// value FindMaximumTemperature gives for this step in its sustained trace, keyed by the
        /// step's power level.
        /// </summary>
        private void SetSustainedTraces(int sweepStepIndex)
        {
            double powerLevel = SweepStepToPowerLevel(sweepStepIndex);

            foreach (var threshold in Thresholds.Where(t => t.TraceType != TransientTraceType.SlowVarying
                                                            && t.TraceType != TransientTraceType.MSPausePulse))
            {
                PendingEnvelopeResults.SetTraceValue(
                    EnvelopeTraceType.SustainedOperationTemperature,
                    threshold.TraceType,
                    powerLevel,
                    threshold.ProjectedSteadyState.FindMaximumTemperature(sweepStepIndex),
                    threshold.SustainedTraceName);
            }
        }

        #endregion

        #region ExtendSustainedTraces

        /// <summary>
        /// Called once, at the first breached step after its transient run. It copies the first
        /// ThresholdOperationTemperature value of each threshold's limited trace into the sustained
        /// trace at this power level, and skips thresholds that have no such value.
        /// </summary>
        private void ExtendSustainedTraces(int sweepStepIndex)
        {
            double powerLevel = SweepStepToPowerLevel(sweepStepIndex);

            foreach (var threshold in Thresholds.Where(t => t.TraceType != TransientTraceType.SlowVarying
                                                            && t.TraceType != TransientTraceType.MSPausePulse))
            {
                var maxTemp = PendingEnvelopeResults.GetFirstTraceValue(
                    EnvelopeTraceType.ThresholdOperationTemperature,
                    threshold.TraceType,
                    threshold.LimitedTraceName);

                if (maxTemp != null)
                    PendingEnvelopeResults.SetTraceValue(
                        EnvelopeTraceType.SustainedOperationTemperature,
                        threshold.TraceType,
                        powerLevel,
                        maxTemp.Value,
                        threshold.SustainedTraceName);
            }
        }

        #endregion


        /// <summary>
        /// A threshold counts as breached when its MaxSustainablePowerLevel is strictly below the
        /// step's level. With a limit of 6 and levels 2, 4, 6, 8 and 10, only 8 and 10 breach it.
        /// </summary>
        private List<PowerEnvelopeThreshold> FindPassedThresholdsAtSweepStep(int sweepStep)
        {
            double sweepTemp = SweepStepToPowerLevel(sweepStep);

            IEnumerable<PowerEnvelopeThreshold> breachedThresholds = Thresholds.Where(t => t.MaxSustainablePowerLevel < sweepTemp);

            return breachedThresholds.ToList();
        }

        /// <summary>
        /// Steady-state temperatures for all traces at the baseline's first row.
        /// AsyncCalculatePowerEnvelope passes this same dictionary into every transient Calculate
        /// call.
        /// </summary>
        private ITemperatureDictionary GetBaselineTemps()
        {
            IPowerProfile profileTemplate = MakeBaselineSteadyStateProfileTemplate();

            IPowerProfileRow initialRow = profileTemplate.GetRow(0);

            ITemperatureDictionary baselineTempDictionary = 
                CalculationEngine.CalculateAllSteadyStateTraceTemps(Characterization, initialRow);

            return baselineTempDictionary;
        }

        #region AsyncCalculatePowerEnvelope

        private PowerEnvelopeResults AsyncCalculatePowerEnvelope()
        {
#pragma warning disable CC0011 // Error CC0011: It is considered bad practice to subscribe multiple times to the same delegate.
            // Removing before adding keeps a single subscription when the calculator runs several
            // times with the same engine.
            CalculationEngine.TimeChanged -= CalculationEngineTimeChanged;
#pragma warning restore CC0011 // Error CC0011: It is considered bad practice to subscribe multiple times to the same delegate.

            CalculationEngine.TimeChanged += CalculationEngineTimeChanged;

            Characterization = CharacterizationFile.GetCharacterization(reload: false);
            
            // Set on the worker thread, so PropertyChanged handlers for the status properties run
            // there too.
            CalculationsInProgress = true;

            CalculationState = "Preparing";

            // Copies the sweep settings into the results, so the saved envelope records the grid
            // it was computed on.
            PendingEnvelopeResults.SweepSource = SweepSource;

            PendingEnvelopeResults.SweepLowerLimit = SweepLowerLimit;

            PendingEnvelopeResults.SweepUpperLimit = SweepUpperLimit;

            PendingEnvelopeResults.SweepStepCount = SweepStepCount;

            PendingEnvelopeResults.SetParameterSegment(WorkloadSegment);
            
            PendingEnvelopeResults.BaselineUseCaseName = BaselineUseCaseName;

            PendingEnvelopeResults.WorkloadUseCaseName = WorkloadUseCaseName;

            #region Make the base directory

            var baseDir = BaseDirectory;

            // CreateDirectory also succeeds when the directory exists, so files from an earlier
            // run in the same BaseDirectory can remain next to the new ones.
            Directory.CreateDirectory(baseDir);

            BaseDirHandle = new DirectoryInfo(baseDir);

            PendingEnvelopeResults.FolderPath = baseDir;

            PendingEnvelopeResults.FileName = ENVELOPE_RESULTS_FILENAME;

            PendingEnvelopeResults.csvFileName = ENVELOPE_PLOTTED_RESULTS_FILENAME;

            #endregion

            // Reload the characterization for an untainted run
            Characterization = CharacterizationFile.GetCharacterization(reload: true);

            #region Calculate "projected" steady-state temps

            CalculationState = "Calculating steady-state temps";

            // Order matters here: the folder must exist before the two template methods write into
            // it, and CalculateSteadyStateTemps must finish before the loop reads
            // MaxSustainablePowerLevel.
            SteadyStateFolder = MakeSteadyStateFolder();

            ITemperatureDictionary baselineTempDictionary =  GetBaselineTemps();

            IPowerProfileRow[] rows = GenerateWorkloadSweepRows();
            
            CalculateSteadyStateTemps(rows);

            #endregion

            #region Pre-calculate steady-state temps

            CalculationState = "Initializing sustainable power levels";

            // Both maxima restart at 0 and are only raised inside the loop. A sweep whose first
            // step already breaches stays at 0 for the sustainable level.
            PendingEnvelopeResults.MaxSustainablePowerLevel = 0.0;

            PendingEnvelopeResults.MaxSkinLimitedPowerLevel = 0.0;
            
            #endregion

            #region Make calculation runs

            CalculationState = "Calculating time-to-threshold";
            
            bool sustainedTracesFound = false;
             
            // With SweepUpperLimit above SweepLowerLimit the levels rise, so a breached threshold
            // stays breached. The steps without a breach therefore come first, and
            // MaxSustainablePowerLevel ends as the last of them.
            for (var sweepCount = 0; sweepCount <= SweepStepCount; sweepCount++)
            {
                // Cancellation is checked only between steps. Inside a step it relies on
                // CalculationEngine.Cancel, and a null result while CancelPending is set ends the
                // run.
                if (CancelPending)
                    throw new UserCancelledException();

                CurrentSweepPowerLevel = SweepStepToPowerLevel(sweepCount);
                
                // The next step's level, for example 4 while the current level is 2 with an
                // increment of 2.
                SkinLimitedOperationLevel = SweepStepToPowerLevel(sweepCount + 1);

                var thresholdsToBeBreached = FindPassedThresholdsAtSweepStep(sweepCount);

                // When nothing is breached, no transient run happens, and the sustainable level
                // advances to this step's power.
                if (thresholdsToBeBreached.Count == 0)
                {
                    // Existing run
                    PendingEnvelopeResults.MaxSustainablePowerLevel = CurrentSweepPowerLevel;

                    SetSustainedTraces(sweepCount);  //use Maximum for projected temps at each power level
                }
                else
                {
                    // New run
                    MakeNewProfile();

                    // The manager gets the breached thresholds for full tracking and the
                    // unbreached SteadyState thresholds for steady-state-only tracking. The flags
                    // are written on the shared threshold objects and last until the next breached
                    // step rewrites them.
                    var mgr = new EnvelopeThresholdPolicyManager(CurrentProfile, CurrentSweepPowerLevel, PendingEnvelopeResults);

                    thresholdsToBeBreached.Apply(t =>
                    {
                        t.TrackSteadyStateTempOnly = false;

                        mgr.AddThreshold(t);
                    });

                    Thresholds
                        .Where(t => !thresholdsToBeBreached.Contains(t)
                                    && t.TraceType == TransientTraceType.SteadyState)
                        .Apply(t =>
                        {
                            t.TrackSteadyStateTempOnly = true;

                            mgr.AddThreshold(t);
                        });

                    ServiceException = null;

                    ICalculatedResults results = CalculationEngine.Calculate(Characterization, mgr, baselineTempDictionary);

                    if (results == null)
                    {
                        // Returning null leaves ServiceException unset, so the completion action
                        // stores null as FinalEnvelopeResults and PendingEnvelopeResults is not
                        // saved.
                        if (CancelPending == true)
                            return null;
                        else
                            throw new InvalidDataException("Unexpected null results from calculation run");
                    }

                    results.CheckForInvalidData();

                    #region Determine power limitations

                    // With rising levels, after the loop this holds the highest step whose run
                    // ended in the skin-limited zone.
                    if (mgr.OperationZone == PowerEnvelopeOperationZone.SkinLimited)
                    {
                        PendingEnvelopeResults.MaxSkinLimitedPowerLevel = CurrentSweepPowerLevel;

                    }
                    #endregion // Determine power limitations

                    // Only the first step that needs a transient run extends the sustained traces.
                    // It reads threshold temperatures from PendingEnvelopeResults, which the
                    // manager was given.
                    if (!sustainedTracesFound)
                    {
                        ExtendSustainedTraces(sweepCount);

                        sustainedTracesFound = true;
                    }

                    // Switch files

                    results.FolderPath = CurrentStepDirHandle.FullName;

                    // CurrentStepDirHandle is this step's folder, set by MakeNewProfile above.
                    results.FileName = "Results.csv";

                    results.CharacterizationFileUsed = CharacterizationFile;

                    if (SaveSweepRuns)
                    {
                        results.Save();
                    }
                    else
                    {
                        // Files are removed first because DirectoryInfo.Delete without the
                        // recursive flag throws on a non-empty directory.
                        CurrentStepDirHandle.GetFiles().Apply(fl => fl.Delete());
                        CurrentStepDirHandle.Delete();
                    }
                }
            }

            #endregion

            #region Save envelope results

            // Written to the FolderPath and FileName set at the start; reached only when no step
            // was cancelled or threw.
            PendingEnvelopeResults.Save();
            
            #endregion

            return PendingEnvelopeResults;
        }

        #endregion

        #region MakeNewStepFolder

        /// <summary>
        /// The folder name is the level formatted with the current culture, so 2.5 can become "2,5"
        /// in some locales. A level whose text matches an existing folder reuses that folder.
        /// </summary>
        private DirectoryInfo MakeSweepStepFolder()
        {
            var sweepStepString = CurrentSweepPowerLevel.ToString();

            var subDirName = sweepStepString;
            
            // Names are recorded only when the folders are kept, because otherwise the loop
            // deletes them after the run.
            if (SaveSweepRuns)
                PendingEnvelopeResults.SubDirectories.Add(subDirName);

            var subDir = BaseDirHandle.CreateSubdirectory(subDirName);

            CurrentStepDirHandle = subDir;

            return subDir;
        }

        #endregion

        #region MakeNewProfile

        /// <summary>
        /// Must run after CurrentSweepPowerLevel is set for the step. It builds a one-segment
        /// profile with the sweep source at that level, writes XML and CSV into a new step folder,
        /// and loads the CSV into CurrentProfile for the policy manager.
        /// </summary>
        private void MakeNewProfile()
        {
            #region Make the folder

            var folder = MakeSweepStepFolder();

            CurrentProfileDefinitionPath = Path.Combine(folder.FullName, STEP_PROFILE_DEFINITION_FILENAME);
            
            CurrentProfilePath = Path.Combine(folder.FullName, STEP_PROFILE_FILENAME);
            
            CurrentCalculatedResultsPath = Path.Combine(folder.FullName, STEP_CALCULATED_RESULTS_FILENAME);

            #endregion

            #region Create the powerprofile and powerprofile definition files

            IPowerProfileSegment modifiedSegment = CopyModifiedSegment(
                WorkloadSegment,
                SweepSource,
                CurrentSweepPowerLevel);

            List<IPowerProfileSegment> segs = new List<IPowerProfileSegment>();
            
            segs.Add(modifiedSegment);

            PowerProfileDefinition stepPowerProfileDefinition = new PowerProfileDefinition
            {
                SelectedCharacterizationName = CharacterizationFile.Name,
                PowerProfileSegments = segs
            };

            stepPowerProfileDefinition.Save(CurrentProfileDefinitionPath);
            
            stepPowerProfileDefinition.ExportToCsv(CurrentProfilePath, Characterization);

            CurrentProfileConfigFile = new ConfigFile
            {
                Location = CurrentProfilePath
            };

            CurrentProfile = CurrentProfileConfigFile.GetPowerProfile(reload: false);

            #endregion
        }

        #endregion

        #region CopyModifiedSegment

        /// <summary>
        /// Returns a new segment of Duration 1 with the origin's use case. Sources other than the
        /// swept one are passed through as the same objects. Each source whose name equals source
        /// is replaced by a new one that carries only Name and SelectedValue.
        /// </summary>
        protected IPowerProfileSegment CopyModifiedSegment(IPowerProfileSegment origin, string source,
            double value)
        {
            var modified_ok = false;

            PowerProfileSegment seg = new PowerProfileSegment
            {
                Duration = 1,
                SelectedUseCase = origin.SelectedUseCase,
                SelectedUseCaseName = origin.SelectedUseCaseName,

                PowerProfileSources = origin.PowerProfileSources.Select(src =>
                {
                    if (src.Name != source)
                        return src;

                    // The flag is set inside the lazy Select, so it is only meaningful after
                    // ToList has forced enumeration; the check below depends on that order.
                    modified_ok = true;

                    return new PowerProfileSource
                    {
                        Name = src.Name,
                        SelectedValue = value
                    };
                })
                .ToList()
            };

            if (!modified_ok)
                throw new InvalidDataException("Missing sweep source value in workload segment");

            return seg;
        }

        #endregion

        #region AsyncCall

        /// <summary>
        ///     Method to make a service call asynchronously but without running async\await.
        /// </summary>
        /// <typeparam name="TResult">The returned datatype (must match the datatype returned by serviceCallFunction</typeparam>
        /// <param name="waitMessage">Message to display while the dialog is visible.</param>
        /// <param name="errorMessage">Message to display if there is an error.</param>
        /// <param name="serviceCallFunction">Function to run from background thread.</param>
        /// <param name="completionAction">Action to take (from UI thread) with the results of serviceCallFunction</param>
        /// <param name="errorFunction">Function to call if there is an error... defaults to null</param>
        protected void AsyncCall<TResult>(string waitMessage, string errorMessage,
            Func<TResult> serviceCallFunction,
            Action<TResult> completionAction,
            Func<Exception, Exception> errorFunction = null)
        {
            // BackgroundWorker raises RunWorkerCompleted on the starting thread's synchronization
            // context when there is one, such as a UI thread.
            var bg = new BackgroundWorker();

            bg.DoWork += (sender, e) =>
            {
                try
                {
                    e.Result = serviceCallFunction();
                }
                catch (Exception ex)
                {
                    // The exception is captured here instead of left in e.Error, so the completion
                    // handler reads ServiceException rather than the event's error.
                    ServiceException = ex;
                }
            };

            bg.RunWorkerCompleted += (sender, e) =>
            {
                // Success or failure depends only on ServiceException. On failure completionAction
                // is skipped, and errorFunction's return value is discarded.
                if (ServiceException != null)
                {
                    if (errorFunction != null)
                        errorFunction(ServiceException);
                    return;
                }

                completionAction((TResult) e.Result);
            };

            // Cleared before starting, so an exception left over from an earlier run does not turn
            // this run's completion into a failure.
            ServiceException = null;

            bg.RunWorkerAsync();
        }

        #endregion

        #region PowerEnvelopeCalculatorPropertyChanged

        /// <summary>
        /// Any change of CancelPending, whether to true or back to false, calls
        /// CalculationEngine.Cancel. Cancellation reaches the engine only when CalculationEngine is
        /// assigned.
        /// </summary>
        private void PowerEnvelopeCalculatorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CancelPending" && CalculationEngine != null)
                CalculationEngine.Cancel();
        }

        #endregion //PowerEnvelopeCalculatorPropertyChanged

        #endregion
    }
}
