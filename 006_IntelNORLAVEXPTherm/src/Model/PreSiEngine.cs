/*
 * Runs a pre-silicon thermal estimation in two stages. First, each predefined use case of the
 * platform that is neither "Custom" nor a duty cycle is simulated with constant source values, and
 * its results are saved as a CSV in the data directory. Then PThermEngine is run over those CSV
 * files and its Results are returned. All use cases share one simulation length: the largest of
 * their estimated settling times. Cancel reaches the active stage through a handler that each
 * stage installs and clears, and a Canceled flag is checked between stages and between use cases.
 * ProgressCalc merges both stages into one figure, with simulation taking the first 70 and
 * estimation the last 30.
 */
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.TTC.Interfaces.Engine;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using ptherm_preSi_engine;
using Intel.NORLAVEX.TTC.Interfaces.Results;
using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement;
using Intel.NORLAVEX.TTC.Enums;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.TTC.Interfaces;
using Intel.NORLAVEX.Common.Converters;
using Intel.NORLAVEX.TTC.Interfaces.PowerProfile;

namespace Intel.NORLAVEX.PTherm.Model
{
    public class PreSiEngine : EngineBase
    {
        /// <summary>
        /// Cancellation action for the stage now running: SimEngine.Cancel during a simulation, or
        /// Terminate plus releasing the wait during estimation. It is null between stages, when
        /// Cancel only sets the flag.
        /// </summary>
        private Action _CancelHandler = null;
        /// <summary>
        /// Blocks the worker thread in RunPTherm until OnPThermEngineFinished or the cancel handler
        /// sets it; it is reset before each estimation run.
        /// </summary>
        private ManualResetEvent _PThermDone = new ManualResetEvent(false);
        /// <summary>
        /// Outcome handed from the Finished event to the waiting RunPTherm; it is replaced with an
        /// empty value before and after each run so a stale result is not read.
        /// </summary>
        private PThermEngineStatus _PThermEngineStatus = new PThermEngineStatus();
        /// <summary>
        /// Progress counters for the current run, recreated by Run; as a struct field, its
        /// properties are updated in place by the event handlers.
        /// </summary>
        private ProgressCalc _Progress = default(ProgressCalc);

        #region Properties -----------------------------------------------------
        public IObjectFactory SimObjectFactory { get; set; }
        public ICalculationEngine SimEngine { get; set; }
        public Engine PThermEngine { get; set; }
        public bool Canceled { get; set; }
        #endregion

        #region Async Run ------------------------------------------------------

        /// <summary>
        /// Executes Run on a BackgroundWorker and returns at once; the Results reach
        /// OnEngineCompleted through args.Result.
        /// </summary>
        public bool RunAsync(PreSiConfig config)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (sender, args) => { args.Result = Run(config); };
            worker.RunWorkerCompleted += OnEngineCompleted;
            worker.RunWorkerAsync();
            return true;
        }

        /// <summary>
        /// The flag is set before the handler runs, so once the handler stops the active stage, Run
        /// and RunPTherm see Canceled and return null instead of treating the stop as a failure.
        /// </summary>
        public void Cancel()
        {
            Canceled = true;
            if (_CancelHandler != null) _CancelHandler();
        }
        #endregion

        /// <summary>
        /// Start pre silicon estimation
        /// </summary>
        /// <param name="config"></param>
        protected Results Run(PreSiConfig config)
        {
            // Both are reset per run so an earlier cancel or earlier progress does not carry over.
            Canceled = false;
            _Progress = new ProgressCalc();

            // First simulate the workloads to generate data
            SimulateWorkloads(config);
            // A cancel during simulation stops here, so estimation never starts on an incomplete
            // set of use cases.
            if (Canceled) return null;

            // Next run the estimation engine
            return RunPTherm(config);
        }

        #region Workload Simulation --------------------------------------------
        /// <summary>
        /// Estimate soak periods for different use cases and run simulation
        /// with each of therm
        /// </summary>
        protected void SimulateWorkloads(PreSiConfig config)
        {
            // First assemble list of signals to consider
            List<string> signals = new List<string>();
            if (config.DoAmbient) signals.InsertRange(signals.Count, config.AmbSensors2);
            if (config.DoSkin) signals.InsertRange(signals.Count, config.SkinSensors2.Concat(config.Hotspots2));
            // Duplicates are dropped so a name listed both as sensor and hotspot is evaluated only
            // once.
            signals = signals.Distinct().ToList();

            // Get platform
            var platform = config.Platform;
            // Sampling period of the simulated profiles. With both estimations on it is the GCD of
            // the two sensor periods, so every sample time of either sensor falls on a row (skin
            // 10 and ambient 15 give 5); otherwise it is the period of the enabled one.
            uint period = (uint)(config.DoSkin ? (config.DoAmbient ? MathUtilities.GCD(config.SkinSensorPeriod, config.AmbSensorPeriod) : config.SkinSensorPeriod) : config.AmbSensorPeriod);

            // Get the heat sources used
            var tsources = platform.ThermalSourceNames;

            // Get use cases to simulate
            var use_cases = platform.GetPowerProfileUseCases().Where(x => x.Name != "Custom" &&
                !x.IsDutyCycle).ToArray();
            // With every use case filtered out there is nothing to simulate, so the run stops with
            // an error.
            if (use_cases.Length == 0) throw new Exception("There are no pre-defined use cases for model estimation");

            _Progress.TotalSimSteps = use_cases.Length;
            // Each use case is simulated for the same length, the longest settling estimate among
            // them, so all saved files share one time grid.
            uint total_sim_time = use_cases.Select(x => EstimateUseCaseTime(platform, x, signals)).Max();

            for (int i = 0; i < use_cases.Length; i++)
            {
                // Checked per use case so a cancel arriving between simulations stops before the
                // next one starts.
                if (Canceled) return;

                IPowerProfileUseCase use_case = use_cases[i];
                _Progress.CurrentSimStep = i;
                _Progress.CurrentSimTime = 0;

                IPowerProfile profile = BuildPowerProfile(use_case, period, total_sim_time, config.ReferenceAmbient);
                var results = SimulatePowerProfile(config, profile);
                // A null result is not saved; passing i makes each file name unique and keeps the
                // use-case order.
                if (results != null) SaveResults(config.DataDirectory, use_case.Name, i, results);
            }
            // Marks all simulation steps done, which switches GetProgress to the estimation share.
            _Progress.CurrentSimStep = _Progress.TotalSimSteps;
        }

        /// <summary>
        /// Picks the signal whose CalculateStepResponse value at 1000.0, divided by its
        /// steady-state value, is smallest. It returns 1.1 times that signal's inverse step
        /// response toward 95% of its steady state, capped at 10000 and rounded to the nearest
        /// whole number.
        /// </summary>
        private uint EstimateUseCaseTime(ITransientCharacterization platform, IPowerProfileUseCase usecase, List<string> signals)
        {
            // Get inputs
            IPowerProfileRow row = BuildPowerProfileRow(usecase);

            // Find the signal that stabilizes first
            string name = "";
            // With an empty signal list these defaults reach CalculateInvStepResponse unchanged:
            // an empty name, NoneSkinPoints and a target of 0.
            TransientTraceType type = TransientTraceType.NoneSkinPoints;
            double min_ratio = double.PositiveInfinity;
            double max_time = 0;

            // Go through all signals to find the fastest one
            foreach (string signal in signals)
            {
                var signal_type = GetTraceType(platform, signal);

                // Get ss value
                var ss = SimEngine.CalculateSteadyStateTemperatureForTrace(platform, signal_type, signal, row, null);
                // A zero steady state is swapped for a tiny value so the division below stays
                // finite.
                if (ss == 0) ss = 1E-6; // prevent div by 0

                var step_time = SimEngine.CalculateStepResponse(platform, signal_type, signal, row, 1000.0);
                double ratio = step_time / ss;

                // The strict comparison keeps the first signal on ties. max_time holds the chosen
                // signal's steady-state value, whose 95% is the target passed below.
                if (ratio < min_ratio)
                {
                    min_ratio = ratio;
                    name = signal;
                    type = signal_type;
                    max_time = ss;
                }
            }

            // Estimate inverse step response, bounded by 10000 seconds
            double estimated_length = 1.1 * SimEngine.CalculateInvStepResponse(platform, type, name, row, 0.95 * max_time);
            // Example: an inverse step response of 2000 gives 2200, while 9500 gives 10450, which
            // is capped to 10000.
            if (estimated_length > 1E4) estimated_length = 1E4;

            // Adding 0.5 before the cast rounds to nearest, so 2200.4 becomes 2200 and 2200.5
            // becomes 2201.
            return (uint)(estimated_length + 0.5);
        }

        /// <summary>
        /// Build PowerProfile from UseCase. Constant inputs only.
        /// </summary>
        /// <returns></returns>
        protected IPowerProfile BuildPowerProfile(IPowerProfileUseCase usecase, uint period, uint max_time, double ambient)
        {
            IPowerProfile profile;
            IPowerProfileRow row, orig_row;

            // Build input profile
            profile = SimObjectFactory.CreateObject<IPowerProfile>();

            // Create initial row
            orig_row = BuildPowerProfileRow(usecase);

            // Add all time points we need
            orig_row.AmbientTemperature = ambient;
            // Rows are placed at 0, period, 2·period, and the loop stops after the first time at
            // or past max_time, so the last row may overshoot: period 5 and max_time 12 give rows
            // 0, 5, 10 and 15. max_time 0 gives one row, and the loop relies on period being above
            // zero.
            for (uint time = 0; ; time += period)
            {
                row = orig_row.Copy();
                row.Time = time;
                profile.AddRow(row);
                if (time >= max_time) break;
            }
            return profile;
        }

        /// <summary>
        /// Builds one row at time 0 with a constant value per use-case source, chosen in order: the
        /// explicit value, else the last offered option, else the upper limit of a value range,
        /// else 0.
        /// </summary>
        protected IPowerProfileRow BuildPowerProfileRow(IPowerProfileUseCase usecase)
        {
            IPowerProfileRow row;

            row = SimObjectFactory.CreateObject<IPowerProfileRow>();
            row.Time = 0;

            foreach (var source in usecase.GetUseCaseSources())
            {
                if (source.Value != null) row.AddSourceValue(source.Name, source.Value.Value);
                else if (source.GetEditMode(true) == PowerProfileSourceEditMode.UserOptions)
                {
                    // Last() throws if a source in option mode offers no options.
                    row.AddSourceValue(source.Name, source.GetOptions().Last().Value);
                }
                else if (source.GetEditMode(true) == PowerProfileSourceEditMode.ValueRange && source.UpperLimit != null)
                {
                    row.AddSourceValue(source.Name, source.UpperLimit.Value);
                }
                else
                {
                    row.AddSourceValue(source.Name, 0);
                }
            }
            return row;
        }

        /// <summary>
        /// Simulate PowerProfile
        /// </summary>
        /// <param name="profile"></param>
        /// <returns></returns>
        protected ICalculatedResults SimulatePowerProfile(PreSiConfig config, IPowerProfile profile)
        {
            // Build policy with profile
            var policies = SimObjectFactory.CreateObject<IThermalPolicyManager>();
            policies.Profile = profile;

            // Set progress
            _Progress.TotalSimTime = profile.MaxTime;

            // Start simulate
            SimEngine.TimeChanged += OnSimEngineTimeChange;
            // While Calculate runs, Cancel stops the simulation engine through this handler.
            _CancelHandler = () => SimEngine.Cancel();

            ICalculatedResults results = null;
            try
            {
                results = SimEngine.Calculate(config.Platform, policies, null);
            }
            finally
            {
                // Unsubscribing and clearing in finally, even when Calculate throws, keeps
                // handlers from piling up across use cases and stops a later Cancel from reaching
                // this engine.
                SimEngine.TimeChanged -= OnSimEngineTimeChange;
                _CancelHandler = null;
            }
            return results;
        }

        /// <summary>
        /// Save results file to specified folder with use case name
        /// </summary>
        protected void SaveResults(string dir, string use_case, int index, ICalculatedResults results)
        {
            // Keep only valid characters
            char[] invalid_chars = Path.GetInvalidFileNameChars();
            // Each character invalid in a file name becomes '_', so index 2 and the name "A/B"
            // give "2 - A_B.csv".
            use_case = new string(use_case.Select(x => invalid_chars.Contains(x) ? '_' : x).ToArray());

            // Set name
            results.FolderPath = dir;
            results.FileName = index + " - " + use_case + ".csv";

            // Save results
            results.Save();
        }
        #endregion

        #region Run PTherm -----------------------------------------------------
        struct PThermEngineStatus
        {
            public bool Status;
            public Results Results;
        }

        protected Results RunPTherm(PreSiConfig config)
        {
            // Find column names by reading first valid file
            string[] files = Directory.GetFiles(config.DataDirectory, "*.csv");
            if (files.Length == 0) throw new Exception("No data files in directory " + config.DataDirectory);
            // Column indices are taken from the first CSV found and then used for every file in
            // the directory.
            var header = CSVUtils.ReadHeader(files[0]);

            Config cfg = new Config();
            // Time and ambient are read from the fixed columns 0 and 2 of the saved result layout.
            cfg.TimeColumn = 0;
            cfg.AmbColumn = 2;  // "Original Ambient Temperature (°C)"
            cfg.InputDir = config.DataDirectory;

            // Ambient info
            cfg.DoAmbient = config.DoAmbient;
            cfg.AmbFilterType = config.AmbFilterType;
            cfg.AmbSolutionMethod = config.AmbSolutionMethod;
            // Sensor names are passed through CSVEncode before being matched against the header to
            // become column indices; a disabled estimation gets an empty list.
            cfg.AmbSensors = config.DoAmbient ? StringListToIndexList.Convert(header, CSVEncode(config.AmbSensors2)) : new List<uint>();

            // Skin info
            cfg.DoSkin = config.DoSkin;
            cfg.SkinFilterType = config.SkinFilterType;
            cfg.SkinSolutionMethod = config.SkinSolutionMethod;
            cfg.Hotspots = config.DoSkin ? StringListToIndexList.Convert(header, CSVEncode(config.Hotspots2)) : new List<uint>();
            cfg.SkinSensors = config.DoSkin ? StringListToIndexList.Convert(header, CSVEncode(config.SkinSensors2)) : new List<uint>();

            // Other
            cfg.ReferenceAmbient = config.ReferenceAmbient;
            cfg.SkinSensorPeriod = config.SkinSensorPeriod;
            cfg.AmbSensorPeriod = config.AmbSensorPeriod;
            cfg.SteadyPeriod = config.SteadyPeriod;
            cfg.KFoldEvalFull = config.KFoldEvalFull;
            cfg.KFoldEvalSteady = config.KFoldEvalSteady;
            cfg.DynamicEstimation = config.DynamicEstimation;

            // Set the handling functions that wait for PTherm to 
            // finish and get the results
            PThermEngine.Finished -= OnPThermEngineFinished;
            // Removing before adding keeps a single subscription from this object even when
            // RunPTherm is called again on the same engine.
            PThermEngine.Finished += OnPThermEngineFinished;

            PThermEngine.Progress -= OnPThermEngineProgress;
            PThermEngine.Progress += OnPThermEngineProgress;

            // Cleared before starting so a signal or result from an earlier run cannot release the
            // wait.
            _PThermDone.Reset();
            _PThermEngineStatus = new PThermEngineStatus();

            // Start the PTherm engine
            // Terminate drops the engine's Finished handlers, so the wait below is released here.
            _CancelHandler = () => { PThermEngine.Terminate(); _PThermDone.Set(); };
            // The cancel handler is installed before starting, so a cancel during start-up still
            // releases the wait.
            if (!PThermEngine.RunAsync(cfg)) throw new Exception("Failed to start PTherm engine");

            // Wait for the PTherm engine to finish
            _PThermDone.WaitOne();
            _CancelHandler = null;
            // Cancel sets the flag before the handler signals, so a cancelled run is seen here and
            // returns null instead of failing on an empty status.
            if (Canceled) return null;
            if (!_PThermEngineStatus.Status) throw new Exception("Failed to run PTherm engine");

            // Update input dir because engine probably doesn't have the correct one
            var results = _PThermEngineStatus.Results;
            results.InputDir = config.DataDirectory;

            // clear up
            _PThermEngineStatus = new PThermEngineStatus();
            return results;
        }

        /// <summary>
        /// Estimation progress arrives on a 0–100 scale, which GetProgress maps into the last 30
        /// points.
        /// </summary>
        private void OnPThermEngineProgress(object sender, double progress, string message)
        {
            _Progress.CurrentEstProgress = progress;
            OnProgress(_Progress.GetProgress(), message);
        }

        private void OnSimEngineTimeChange(object sender, ICalculationProgressEventArgs args)
        {
            // args.Step is measured against TotalSimTime, the current profile's MaxTime.
            _Progress.CurrentSimTime = args.Step;
            OnProgress(_Progress.GetProgress(), "Running thermal simulation...");
        }

        private void OnPThermEngineFinished(object sender, bool status, Results results)
        {
            // Save results
            _PThermEngineStatus = new PThermEngineStatus() { Status = status, Results = results };
            _PThermDone.Set();
        }

        private List<string> CSVEncode(IEnumerable<string> list)
        {
            return list.Select(str => StringUtils.CSVEncode(str)).ToList();
        }
        #endregion

        #region Over arching thread operations
        private void OnEngineCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Success requires both no cancellation and no exception. A run cancelled between
            // stages returns null Results without an error, so the Canceled flag is checked too.
            OnFinished(!Canceled && !e.Cancelled && e.Error == null, e.Result as Results);
        }
        #endregion


        #region Not used yet

        /// <summary>
        /// Starts DoRunEngine2 on a BackgroundWorker; no Result is set, so OnEngineCompleted
        /// receives null Results.
        /// </summary>
        public bool Start2(PreSiConfig config)
        {
            PThermEngine eng = new PThermEngine();

            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (sender, args) => { DoRunEngine2(config); };
            worker.RunWorkerCompleted += OnEngineCompleted;
            worker.RunWorkerAsync();
            return true;
        }

        protected void DoRunEngine2(PreSiConfig config)
        {
            // Skin estimation is done before ambient estimation.
            PThermEngine eng = new PThermEngine();

            // Do skin estimation
            if (config.DoSkin) RunSkinEstimation(eng, config);

            // Do ambient estimation
            if (config.DoAmbient) RunAmbEstimation(eng, config);
        }

        private void RunAmbEstimation(PThermEngine eng, PreSiConfig config)
        {
        }

        private void RunSkinEstimation(PThermEngine eng, PreSiConfig config)
        {
            // Calculate sensor constraints for each skin point
            foreach (string spoint in config.Hotspots2)
            {
                // Each hotspot reports progress 0 with its name before its constraints are built.
                OnProgress(0, "Processing skin hotspot " + spoint);
                RunSkinEstimation(eng, config, spoint);
            }
        }

        /// <summary>
        /// Fills two coefficient matrices for one skin point from the cooling and heating paths of
        /// every skin sensor. Rows are grouped by thermal source and then model term, and columns
        /// hold one sensor each from column 1 on.
        /// </summary>
        private void RunSkinEstimation(PThermEngine eng, PreSiConfig config, string skin_point)
        {
            // Get platform
            var platform = config.Platform;

            // Get source names
            var tsources = platform.ThermalSourceNames;
            int num_src = tsources.Count;

            // Get path for hotspot
            var hotspot_path = platform.GetConstantPath(TransientTraceType.FrontSkinPoints, TransientConstantsType.Cooling, skin_point);
            var hotspot_path0 = platform.GetConstantPath(TransientTraceType.Ambient, TransientConstantsType.Heating, skin_point);
            // Both hotspot paths must have one node per thermal source, or the row layout below
            // would not line up.
            if (hotspot_path.GetNodes().Count != num_src || hotspot_path0.GetNodes().Count != num_src) throw new Exception("Inconsistent characterization for skin point " + skin_point);

            // Get model dimensionality
            int num_model = hotspot_path.GetNodes()[0].Count;
            // Rows hold num_model terms per source, num_model·num_src in all; the extra column
            // leaves column 0 for skin temperature.
            double[,] constraints = new double[num_model * num_src, config.SkinSensors2.Count + 1];
            double[,] constraints0 = new double[num_model * num_src, config.SkinSensors2.Count + 1];

            // Get path for all sensors
            for (int i = 0; i < config.SkinSensors2.Count; i++)
            {
                string sensor = config.SkinSensors2[i];
                var sensor_path = platform.GetConstantPath(TransientTraceType.Ambient, TransientConstantsType.Cooling, sensor);
                var sensor_path0 = platform.GetConstantPath(TransientTraceType.Ambient, TransientConstantsType.Heating, sensor);

                // Sanity check
                if (sensor_path == null || sensor_path0 == null) throw new Exception("Missing characterization for sensor " + sensor);

                // Update for each source
                for (int j = 0; j < tsources.Count; j++)
                {
                    // Get nodes
                    var node = sensor_path.GetNode(tsources[j]);
                    var node0 = sensor_path0.GetNode(tsources[j]);

                    if (node == null || node0 == null) throw new Exception("Missing characterization for skin " + skin_point + " from source " + tsources[j]);

                    // Update
                    for (int n = 0; n < num_model; n++)
                    {
                        // Example: with num_model 3, source j 1, term n 2 and sensor i 0, the
                        // value lands in row 5, column 1.
                        constraints[j * num_model + n, i + 1] = node[n];    // column 0 is skin temp
                        constraints0[j * num_model + n, i + 1] = node0[n];    // column 0 is skin temp
                    }
                }
            }
        }
        #endregion

        #region Helper Functions

        /// <summary>
        /// Checks thermal sensors, then front and back skin points; a name in several lists gets
        /// the first match, and a name in none throws.
        /// </summary>
        private TransientTraceType GetTraceType(ITransientCharacterization platform, string traceName)
        {
            if (platform.ThermalSensorNames.Contains(traceName)) return TransientTraceType.ThermalSensors;
            if (platform.FrontSkinPointNames.Contains(traceName)) return TransientTraceType.FrontSkinPoints;
            if (platform.BackSkinPointNames.Contains(traceName)) return TransientTraceType.BackSkinPoints;

            throw new Exception("Unknown signal type: " + traceName);
        }
        #endregion

        #region Progress struct
        /// <summary>
        /// Progress calculation
        /// </summary>
		protected struct ProgressCalc
		{
			/// <summary>
			/// Simulation fills 0 to 70 of the overall figure and estimation 70 to 100.
			/// </summary>
			private const double TOTAL_SIMULATION_SHARE = 70;
			private const double TOTAL_ESTIMATION_SHARE = 30;

			public double TotalSimTime { get; set; }
			public int TotalSimSteps { get; set; }
			public double CurrentSimTime { get; set; }
			public double CurrentSimStep { get; set; }
			public double CurrentEstProgress { get; set; }

			public double GetProgress()
			{
				// Example after simulation: estimation at 50 gives 70 + 0.5·30 = 85.
				if (CurrentSimStep >= TotalSimSteps) return TOTAL_SIMULATION_SHARE + (CurrentEstProgress / 100) * TOTAL_ESTIMATION_SHARE;
				// Each use case gets an equal slice of 70: with 4 use cases, step 1 and 300 of 600
				// simulated, the result is (1 + 0.5)·17.5 = 26.25.
				return (CurrentSimStep + (CurrentSimTime / TotalSimTime)) * (TOTAL_SIMULATION_SHARE / TotalSimSteps);
			}
		}
        #endregion

    }
}
