/*
 * Holds the settings for a thermal model estimation, raises change notifications that mark unsaved
 * edits, and turns the settings into engine configurations. In data mode the CSV headers in the
 * input directory supply the column and sensor choice lists; in platform mode the lists come from
 * the platform characterization's sensor and skin-point names. Setters for the mode, the platform,
 * the input directory and the columns cascade: they rebuild the candidate lists and trim the
 * selections to what is still available. RunEstimationAsync picks an engine by mode, registers a
 * cancellable task and routes the engine's progress and finish events onto the WPF dispatcher
 * thread, where ResultsReady is raised. Settings are written to and read from an XML file at
 * FileName, and CheckConfig validates them separately.
 */
using Intel.NORLAVEX.Common;
using Intel.NORLAVEX.Common.Converters;
using Intel.NORLAVEX.Common.Extensions;
using Intel.NORLAVEX.Common.Interfaces;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.Framework;
using Intel.NORLAVEX.PTherm.Model;
using Intel.NORLAVEX.TTC.Interfaces;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.TTC.Interfaces.Engine;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Xml;

namespace Intel.NORLAVEX.PTherm
{
    /// <summary>
    /// Settings data model. Notifies PropertyChanged(name,true) if param require reset (if user changed it),
    /// change notifications with reset=false are used when program need to update param, not used by user )
    /// </summary>
    public class SettingsModel : INotifyPropertyChanged, IHasChangesObject
    {
        /// <summary>
        /// Optional. When null, runs still start and the task object is still updated and finished,
        /// but it is never registered.
        /// </summary>
        public ITaskManager TaskMgr { get; set; }
        /// <summary>
        /// Passed only to the platform (simulation) engine, together with SimEngine, in
        /// RunPlatformEstimationAsync.
        /// </summary>
        public IObjectFactory SimObjectFactory { get; set; }
        public ICalculationEngine SimEngine { get; set; }
        public delegate void ResultsReadyHandler(Results results);
        /// <summary>
        /// Raised on the dispatcher thread by OnEngineFinished, only after a successful run that
        /// produced non-null results.
        /// </summary>
        public event ResultsReadyHandler ResultsReady;

        /// <summary>
        /// Path of the XML settings file. In platform mode its directory also anchors the
        /// SimResults folder returned by InputDir.
        /// </summary>
        private string mFileName;

        private EstimationMode _EstimationMode;
        /// <summary>
        /// Notifies with updateHasChanges false, so a rename alone does not mark the settings as
        /// unsaved.
        /// </summary>
        public string FileName { get { return mFileName; } set { if (value != mFileName) { mFileName = value; OnPropertyChanged("FileName", false); } } }

        /// <summary>
        /// Switching modes rebuilds the candidate lists from the new source: data mode re-reads CSV
        /// headers from InputDir, and any other mode goes through OnPlatformChanged.
        /// </summary>
        public EstimationMode EstimationMode
        {
            get
            {
                return _EstimationMode;
            }

            set
            {
                if (value != _EstimationMode)
                {
                    _EstimationMode = value;
                    OnPropertyChanged("EstimationMode");
                    if (_EstimationMode == EstimationMode.ESTIMATE_USING_DATA)
                    {
                        // In data mode the InputDir getter returns the stored _InputDir, so
                        // headers are reloaded from the user-chosen folder.
                        OnInputDirChanged(InputDir);
                    }
                    else
                    {
                        OnPlatformChanged();
                    }
                }
            }
        }

        private string _InputDir;
        public string InputDir
        {
            // In platform mode files are located in SimResults subdir.
            get
            {
                // The stored folder is also used when there is no settings file yet. Otherwise,
                // for example, FileName "D:\work\a.xml" yields "D:\work\SimResults".
                if (_EstimationMode == EstimationMode.ESTIMATE_USING_DATA || string.IsNullOrEmpty(FileName))
                {
                    return _InputDir;
                }

                return Path.Combine(Path.GetDirectoryName(FileName), "SimResults");

            }

            set
            {
                // The stored value changes even in platform mode, where the getter ignores it
                // until the mode returns to data.
                if (_InputDir != value)
                {
                    _InputDir = value;
                    OnPropertyChanged("InputDir");
                    // Passes the new stored value, not the getter result, so the header scan uses
                    // the folder the user typed.
                    OnInputDirChanged(value);
                }
            }
        }

        private string _AmbColumn;
        /// <summary>
        /// Setting it reruns OnSensorListUpdate, which removes this column from the ambient-sensor
        /// and hotspot candidates.
        /// </summary>
        public string AmbColumn
        {
            get
            {
                return _AmbColumn;
            }
            set
            {
                if (_AmbColumn != value)
                {
                    _AmbColumn = value;
                    OnPropertyChanged("AmbColumn");
                    OnSensorListUpdate();
                }
            }
        }

        /// <summary>
        /// Choices for the ambient column. UpdateHeader puts an empty first entry here so that "no
        /// ambient column" can be chosen.
        /// </summary>
        private List<string> mAmbItems = new List<string>();
        public List<string> AmbItems
        {
            get
            {
                return mAmbItems;
            }
            set
            {
                // Notifies only when StringUtils.CompareLists reports a difference, so assigning
                // an equivalent list raises nothing and leaves HasChanges untouched.
                if (!StringUtils.CompareLists(mAmbItems, value))
                {
                    mAmbItems = value;
                    OnPropertyChanged("AmbItems");
                }
            }
        }

        /// <summary>
        /// Platform characterization used to build the platform-mode candidate lists and
        /// PreSiConfig.Platform.
        /// </summary>
        private ITransientCharacterization _Platform;
        /// <summary>
        /// Current platform characterization data.
        /// If not null will be used to build data for thermal simulations
        /// </summary>
        public ITransientCharacterization Platform
        {
            get
            {
                return _Platform;
            }
            set
            {
                // The same reference assigned again does nothing, not even a notification.
                if (value == _Platform)
                {
                    return;
                }

                _Platform = value;
                OnPropertyChanged("Platform");

                if (_Platform != null)
                {
                    // Don't have data directory, and platform selected? Set estimation mode to platform, do nothing below
                    if (string.IsNullOrEmpty(InputDir) && EstimationMode != EstimationMode.ESTIMATE_USING_PLATFORM)
                    {
                        // The EstimationMode setter already calls OnPlatformChanged for the new
                        // mode, so returning here avoids rebuilding the lists twice.
                        EstimationMode = EstimationMode.ESTIMATE_USING_PLATFORM;
                        return;
                    }

                    // Rebuilds the lists only if the mode is already platform. With a data
                    // directory in data mode, choosing a platform leaves the mode and lists
                    // unchanged.
                    OnPlatformChanged();
                }
                else
                {
                    // Clearing the platform forces data mode. If the mode was already data, the
                    // setter sees no change and nothing is reloaded.
                    EstimationMode = EstimationMode.ESTIMATE_USING_DATA;
                }
            }
        }

        private string _TimeColumn;
        /// <summary>
        /// Setting it reruns OnSensorListUpdate, which removes the time column from every sensor
        /// candidate list.
        /// </summary>
        public string TimeColumn
        {
            get
            {
                return _TimeColumn;
            }
            set
            {
                if (_TimeColumn != value)
                {
                    _TimeColumn = value;
                    OnPropertyChanged("TimeColumn");
                    OnSensorListUpdate();
                }
            }
        }

        /// <summary>
        /// Choices for the time column. UpdateHeader fills it with a copy of Items.
        /// </summary>
        private List<string> mTimeItems = new List<string>();
        public List<string> TimeItems
        {
            get
            {
                return mTimeItems;
            }
            set
            {
                if (!StringUtils.CompareLists(mTimeItems, value))
                {
                    mTimeItems = value;
                    OnPropertyChanged("TimeItems");
                }
            }
        }

        /// <summary>
        /// Raw common CSV header, including empty and "|" entries. ToConfig and CheckConfig look
        /// names up here, so the positions match the file columns.
        /// </summary>
        private List<string> mHeader = new List<string>();
        public List<string> Header
        {
            get
            {
                return mHeader;
            }
            set
            {
                if (!StringUtils.CompareLists(mHeader, value))
                {
                    mHeader = value;
                    OnPropertyChanged("Header");
                }
            }
        }

        private List<string> mItems = new List<string>();
        /// <summary>
        /// Header without the empty and "|" entries. Notifies with false because it is derived from
        /// the files and is not a user edit.
        /// </summary>
        public List<string> Items
        {
            get
            {
                return mItems;
            }
            set
            {
                if (!StringUtils.CompareLists(mItems, value))
                {
                    mItems = value;
                    OnPropertyChanged("Items", false);
                }
            }
        }

        private List<string> _AmbSensorsAll = new List<string>();
        /// <summary>
        /// Candidate lists, like the two below, are compared by reference, so every new list
        /// instance notifies, and always with updateHasChanges false.
        /// </summary>
        public List<string> AmbSensorsAll
        {
            get
            {
                return _AmbSensorsAll;
            }
            set
            {
                if (value != _AmbSensorsAll)
                {
                    _AmbSensorsAll = value;
                    OnPropertyChanged("AmbSensorsAll", false);
                }
            }
        }

        private List<string> _SkinSensorsAll = new List<string>();
        public List<string> SkinSensorsAll
        {
            get
            {
                return _SkinSensorsAll;
            }
            set
            {
                if (value != _SkinSensorsAll)
                {
                    _SkinSensorsAll = value;
                    OnPropertyChanged("SkinSensorsAll", false);
                }
            }
        }

        private List<string> _HotspotsAll = new List<string>();
        public List<string> HotspotsAll
        {
            get
            {
                return _HotspotsAll;
            }
            set
            {
                if (value != _HotspotsAll)
                {
                    _HotspotsAll = value;
                    OnPropertyChanged("HotspotsAll", false);
                }
            }
        }

        /// <summary>
        /// Selected hotspots, a subset the UI chooses from HotspotsAll. OnSensorListUpdate and
        /// OnPlatformChanged trim it when the candidates change.
        /// </summary>
        private List<string> mHotspots = new List<string>();
        public List<string> Hotspots
        {
            get
            {
                return mHotspots;
            }
            set
            {
                if (!StringUtils.CompareLists(mHotspots, value))
                {
                    mHotspots = value;
                    OnPropertyChanged("Hotspots");
                }
            }
        }

        private List<string> mAmbSensors = new List<string>();
        /// <summary>
        /// Selected ambient sensors, trimmed against AmbSensorsAll. CheckConfig requires at least
        /// one when DoAmbient is set.
        /// </summary>
        public List<string> AmbSensors
        {
            get
            {
                return mAmbSensors;
            }
            set
            {
                if (!StringUtils.CompareLists(mAmbSensors, value))
                {
                    mAmbSensors = value;
                    OnPropertyChanged("AmbSensors");
                }
            }
        }

        private List<string> mSkinSensors = new List<string>();
        /// <summary>
        /// Selected skin sensors, trimmed against SkinSensorsAll. CheckConfig requires at least one
        /// when DoSkin is set.
        /// </summary>
        public List<string> SkinSensors
        {
            get
            {
                return mSkinSensors;
            }
            set
            {
                if (!StringUtils.CompareLists(mSkinSensors, value))
                {
                    mSkinSensors = value;
                    OnPropertyChanged("SkinSensors");
                }
            }
        }

        private bool mDoSkin;
        public bool DoSkin
        {
            get
            {
                return mDoSkin;
            }
            set
            {
                if (mDoSkin != value)
                {
                    mDoSkin = value;
                    OnPropertyChanged("DoSkin");
                }
            }
        }

        private bool mDoAmbient;
        public bool DoAmbient
        {
            get
            {
                return mDoAmbient;
            }
            set
            {
                if (mDoAmbient != value)
                {
                    mDoAmbient = value;
                    OnPropertyChanged("DoAmbient");
                }
            }
        }

        private SolutionMethod mSkinSolutionMethod;
        public SolutionMethod SkinSolutionMethod
        {
            get
            {
                return mSkinSolutionMethod;
            }
            set
            {
                if (mSkinSolutionMethod != value)
                {
                    mSkinSolutionMethod = value;
                    OnPropertyChanged("SkinSolutionMethod");
                }
            }
        }

        private SolutionMethod mAmbSolutionMethod;
        public SolutionMethod AmbSolutionMethod
        {
            get
            {
                return mAmbSolutionMethod;
            }
            set
            {
                if (mAmbSolutionMethod != value)
                {
                    mAmbSolutionMethod = value;
                    OnPropertyChanged("AmbSolutionMethod");
                }
            }
        }

        private uint mSkinSensorPeriod;
        public uint SkinSensorPeriod
        {
            get
            {
                return mSkinSensorPeriod;
            }
            set
            {
                if (mSkinSensorPeriod != value)
                {
                    mSkinSensorPeriod = value;
                    OnPropertyChanged("SkinSensorPeriod");
                }
            }
        }

        private uint mAmbSensorPeriod;
        public uint AmbSensorPeriod
        {
            get
            {
                return mAmbSensorPeriod;
            }
            set
            {
                if (mAmbSensorPeriod != value)
                {
                    mAmbSensorPeriod = value;
                    OnPropertyChanged("AmbSensorPeriod");
                }
            }
        }

        private uint mSteadyPeriod;
        public uint SteadyPeriod
        {
            get
            {
                return mSteadyPeriod;
            }
            set
            {
                if (mSteadyPeriod != value)
                {
                    mSteadyPeriod = value;
                    OnPropertyChanged("SteadyPeriod");
                }
            }
        }

        private float mReferenceAmbient;
        public float ReferenceAmbient
        {
            get
            {
                return mReferenceAmbient;
            }
            set
            {
                // Differences of 0.00001 or less are ignored. For example, storing 25.000005 over
                // 25 raises no notification and keeps the old value.
                if (Math.Abs(mReferenceAmbient - value) > 0.00001F)
                {
                    mReferenceAmbient = value;
                    OnPropertyChanged("ReferenceAmbient");
                }
            }
        }

        private FilterType mSkinFilterType;
        public FilterType SkinFilterType
        {
            get
            {
                return mSkinFilterType;
            }
            set
            {
                mSkinFilterType = value;
                OnPropertyChanged("SkinFilterType");
            }
        }

        private FilterType mAmbFilterType;
        public FilterType AmbFilterType
        {
            get
            {
                return mAmbFilterType;
            }
            set
            {
                if (mAmbFilterType != value)
                {
                    mAmbFilterType = value;
                    OnPropertyChanged("AmbFilterType");
                }
            }
        }

        private bool mKFoldEvalSteady;
        public bool KFoldEvalSteady
        {
            get
            {
                return mKFoldEvalSteady;
            }
            set
            {
                if (mKFoldEvalSteady != value)
                {
                    mKFoldEvalSteady = value;
                    OnPropertyChanged("KFoldEvalSteady");
                }
            }
        }

        private bool mKFoldEvalFull;
        public bool KFoldEvalFull
        {
            get
            {
                return mKFoldEvalFull;
            }
            set
            {
                if (mKFoldEvalFull != value)
                {
                    mKFoldEvalFull = value;
                    OnPropertyChanged("KFoldEvalFull");
                }
            }
        }

        private bool mDynamicEstimation;
        public bool DynamicEstimation
        {
            get
            {
                return mDynamicEstimation;
            }
            set
            {
                if (mDynamicEstimation != value)
                {
                    mDynamicEstimation = value;
                    OnPropertyChanged("DynamicEstimation");
                }
            }
        }

        private bool _Running;
        /// <summary>
        /// Its setter is protected and notifies with false, so run state never marks the settings
        /// as unsaved.
        /// </summary>
        public bool Running
        {
            get
            {
                return _Running;
            }

            protected set
            {
                if (_Running != value)
                {
                    _Running = value;
                    OnPropertyChanged("Running", false);
                }
            }
        }

        private bool mHasChanges;
        /// <summary>
        /// Dirty flag: OnPropertyChanged sets it, while Save and ReadXml clear it. It gates
        /// SaveCommand and notifies with false so that it does not set itself.
        /// </summary>
        public bool HasChanges
        {
            get
            {
                return mHasChanges;
            }
            set
            {
                if (value == mHasChanges)
                {
                    return;
                }

                mHasChanges = value;

                OnPropertyChanged("HasChanges", false);
            }
        }

        public ICommand SaveCommand { get; protected set; }

        /// <summary>
        /// If WriteXml throws, HasChanges is never cleared and the settings remain marked as
        /// unsaved.
        /// </summary>
        public void Save()
        {
            WriteXml();
            HasChanges = false;
        }

        /// <summary>
        /// No PropertyChanged handler exists yet, so the property assignments below fire no events
        /// and do not set HasChanges. mFileName is assigned directly for the same quiet start.
        /// </summary>
        public SettingsModel(string fileName)
        {
            mFileName = fileName;
            // The command can execute only while HasChanges is true.
            SaveCommand = new DelegateCommand(Save, () => HasChanges);
            // _InputDir starts as null, so "" counts as a change. OnInputDirChanged then returns
            // at once on the empty path.
            InputDir = "";
            // AmbColumn and TimeColumn go from null to "", which runs OnSensorListUpdate on the
            // still-empty Items and leaves every candidate list empty.
            AmbColumn = "";
            TimeColumn = "";
            DoSkin = false;
            DoAmbient = false;
            SkinSolutionMethod = SolutionMethod.SINGLE;
            AmbSolutionMethod = SolutionMethod.MULTIPLE;
            SkinSensorPeriod = 30;
            AmbSensorPeriod = 30;
            SteadyPeriod = 10;
            ReferenceAmbient = 25;
            SkinFilterType = FilterType.RECURSIVE;
            AmbFilterType = FilterType.RECURSIVE;
            KFoldEvalSteady = true;
            KFoldEvalFull = false;
            DynamicEstimation = false;
            // Assigned to the field directly so that no notification is raised.
            mHasChanges = false;
        }

        /// <summary>
        /// Run thermal power budget correlation in background thread
        /// </summary>
        public void RunEstimationAsync()
        {
            // Any mode other than ESTIMATE_USING_DATA runs the platform path. Validation is not
            // done here, so CheckConfig is a separate, earlier call.
            if (EstimationMode == EstimationMode.ESTIMATE_USING_DATA)
            {
                RunDataEstimationAsync();
            }
            else
            {
                RunPlatformEstimationAsync();
            }
        }

        /// <summary> Estimate Thermal Model using external data
        /// </summary>
        private void RunDataEstimationAsync()
        {
            // A new engine for each run. The cancel lambda and the event handlers capture it along
            // with this run's task.
            var eng = new Engine();
            var task = new Framework.Task()
            {
                Title = "Running Hotspot Estimation...",
                Status = "Running model estimation...",
                CancelCommand = obj =>
                {
                    eng.Terminate();
                    obj.Finish(true);   //failed flag will not pass to engine output
                }
            };

            // Registration is skipped without a manager, but the handlers below still report to
            // the task object.
            if (TaskMgr != null)
            {
                TaskMgr.AddTask(task);
            }

            // The lambdas bind each engine's events to its own task, so overlapping runs update
            // separate tasks.
            eng.Finished += (nSender, status, results) => OnEngineFinished(nSender, status, results, task);
            eng.Progress += (nSender, value, msg) => OnEngineProgress(nSender, value, msg, task);

            try
            {
                // ToConfig takes a snapshot of the settings now. A false return from RunAsync
                // becomes an exception so that it takes the same path as a throw.
                bool started = eng.RunAsync(ToConfig());
                if (started == false)
                {
                    throw new Exception("Failed to start estimation engine.");
                }
            }
            catch (Exception ex)
            {
                // Finishes the task before rethrowing, so that it is not left showing as running
                // after a failed start.
                task.Finish(false);
                throw ex;
            }
        }

        /// <summary> Estimate Thermal Model using simulated use cases
        /// </summary>
        private void RunPlatformEstimationAsync()
        {
            // The simulation engine gets the object factory, the simulation engine and a fresh
            // estimation engine, which processes the simulated data.
            var eng = new PreSiEngine()
            {
                SimObjectFactory = SimObjectFactory,
                SimEngine = SimEngine,
                PThermEngine = new Model.Engine()
            };

            // Same cancel and finish wiring as the data path, but the cancel goes to the
            // simulation engine.
            var task = new Framework.Task()
            {
                Title = "Running Model Estimation...",
                Status = "Running use-case simulation...",
                CancelCommand = obj =>
                {
                    eng.Cancel();
                    obj.Finish(true);   //failed flag will not pass to engine output
                }
            };

            if (TaskMgr != null)
            {
                TaskMgr.AddTask(task);
            }

            eng.Finished += (sender, status, results) => OnEngineFinished(sender, status, results, task);
            eng.Progress += (sender, value, msg) => OnEngineProgress(sender, value, msg, task);
            try
            {
                // This method might throw an exception. Exception needs to propagate.
                eng.RunAsync(ToPreSiConfig());
            }
            catch (Exception ex)
            {
                // Same handling as the data path: the task is finished before the exception
                // reaches the caller.
                task.Finish(false);
                throw ex;   //rethrow exception from presi eng to calling function
            }
        }

        /// <summary> Convert current settings to config object
        /// </summary>
        /// <returns>Config object or null if not able to convert</returns>
        private Config ToConfig()
        {
            var config = new Config();

            config.InputDir = InputDir;
            config.AmbColumn = Header.IndexOf(AmbColumn);
            config.TimeColumn = Header.IndexOf(TimeColumn);
            config.Hotspots = new List<uint>();
            // The converter resolves the selected sensor names against Header as its reference
            // list. If the result is not a List<uint>, the 'as' cast yields null.
            var sh = new StringListToIndexList();
            sh.Reference = Header;
            config.Hotspots = sh.Convert(Hotspots, null, null, null) as List<uint>;
            config.AmbSensors = sh.Convert(AmbSensors, null, null, null) as List<uint>;
            config.SkinSensors = sh.Convert(SkinSensors, null, null, null) as List<uint>;
            config.DoSkin = DoSkin;
            config.DoAmbient = DoAmbient;
            config.SkinSolutionMethod = SkinSolutionMethod;
            config.AmbSolutionMethod = AmbSolutionMethod;
            config.SkinSensorPeriod = SkinSensorPeriod;
            config.AmbSensorPeriod = AmbSensorPeriod;
            config.SteadyPeriod = SteadyPeriod;
            config.ReferenceAmbient = ReferenceAmbient;
            config.SkinFilterType = SkinFilterType;
            config.AmbFilterType = AmbFilterType;
            config.KFoldEvalSteady = KFoldEvalSteady;
            config.KFoldEvalFull = KFoldEvalFull;
            config.DynamicEstimation = DynamicEstimation;

            return config;
        }

        /// <summary> Convert current settings to preSi config object
        /// </summary>
        /// <returns>PreSiConfig object or null if not able to convert</returns>
        private PreSiConfig ToPreSiConfig()
        {
            var preSiConfig = new PreSiConfig();

            preSiConfig.Platform = Platform;

            // Without a settings file, a new random folder under the system temp path is used.
            // Otherwise InputDir, which in platform mode is SimResults beside the settings file.
            preSiConfig.DataDirectory = string.IsNullOrEmpty(FileName)
                ? Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())
                : InputDir;   //set temporary simulation data folder
                                                    // clean output dir if exist
            if (Directory.Exists(preSiConfig.DataDirectory))
            {
                // Deleting recursively throws away previous simulation output. A folder that does
                // not exist is not created here.
                Directory.Delete(preSiConfig.DataDirectory, true);
                Directory.CreateDirectory(preSiConfig.DataDirectory);
            }

            // fill in remaining fields
            preSiConfig.Hotspots2 = Hotspots;
            preSiConfig.AmbSensors2 = AmbSensors;
            preSiConfig.SkinSensors2 = SkinSensors;

            preSiConfig.DoSkin = DoSkin;
            preSiConfig.DoAmbient = DoAmbient;
            preSiConfig.SkinSolutionMethod = SkinSolutionMethod;
            preSiConfig.AmbSolutionMethod = AmbSolutionMethod;
            preSiConfig.SkinSensorPeriod = SkinSensorPeriod;
            preSiConfig.AmbSensorPeriod = AmbSensorPeriod;
            preSiConfig.ReferenceAmbient = ReferenceAmbient;
            preSiConfig.SkinFilterType = SkinFilterType;
            preSiConfig.AmbFilterType = AmbFilterType;
            preSiConfig.SteadyPeriod = SteadyPeriod;
            preSiConfig.KFoldEvalSteady = KFoldEvalSteady;
            preSiConfig.KFoldEvalFull = KFoldEvalFull;
            preSiConfig.DynamicEstimation = DynamicEstimation;

            return preSiConfig;
        }

        /// <summary> Event on estimation engine finish 
        /// </summary>
        /// <param name="sender">Event sender - estimation engine</param>
        /// <param name="status">Running status, true -> run finished, false -> run finished with errors</param>
        /// <param name="results">Estimation results</param>
        /// <param name="task">Task corresponding to the engine</param>
        private void OnEngineFinished(object sender, bool status, Results results, ITask task)
        {
            if (Thread.CurrentThread != Application.Current.Dispatcher.Thread)
            {
                Application.Current.Dispatcher.InvokeAsync(() => OnEngineFinished(sender, status, results, task));
                return;
            }

            if (!status)
            {
                string message = "Failed to run the engine.";
                MessageBox.Show(message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                // On failure the user sees a message box and the task is finished, but
                // ResultsReady is not raised.
                task.Finish(false);
                return;
            }

            task.Finish(false);

            // With null results, or when no one has subscribed, the task is still finished and no
            // event is raised.
            if (results != null && ResultsReady != null)
            {
                ResultsReady(results);
            }
        }

        /// <summary> Event on estimation engine progress 
        /// </summary>
        /// <param name="sender">Event sender - estimation engine</param>
        /// <param name="value">Current task progress. 0% to 100%</param>
        /// <param name="task">Task corresponding to the engine</param>
        private void OnEngineProgress(object sender, double value, string message, ITask task)
        {
            if (Thread.CurrentThread != Application.Current.Dispatcher.Thread)
            {
                Application.Current.Dispatcher.InvokeAsync(() => OnEngineProgress(sender, value, message, task));
                return;
            }
            task.Progress = value / 100.0;
            task.Status = message;
        }

        /// <summary>
        /// A missing file is ignored and current values stay. Only EstimationMode may be absent;
        /// any other missing element, or a missing root, leads to a NullReferenceException.
        /// </summary>
        public void ReadXml()
        {
            if (!File.Exists(FileName))
            {
                return;
            }

            XmlDocument doc = new XmlDocument();
            // With no resolver, XmlDocument does not fetch external resources referenced by the
            // file.
            doc.XmlResolver = null;
            doc.Load(FileName);
            var model = doc.SelectSingleNode("SettingsModel");

            // Estimation Mode element could be not existing in previous (7792 and 8700) settings
            if (model.SelectSingleNode("EstimationMode") != null)
            {
                // The mode is restored first because its setter rebuilds the candidate lists (CSV
                // headers or platform names) before columns and selections are applied.
                EstimationMode = (EstimationMode)Enum.Parse(typeof(EstimationMode), model.SelectSingleNode("EstimationMode").InnerText);
            }
            else // Set default value
            {
                EstimationMode = EstimationMode.ESTIMATE_USING_DATA;
            }

            if (EstimationMode == EstimationMode.ESTIMATE_USING_DATA)
            {
                // Assigned before the columns so that its setter scans the CSV files and fills
                // Header. If the value is unchanged, no rescan happens and the current Header is
                // used.
                InputDir = model.SelectSingleNode("InputDir").InnerText;
                var amb = model.SelectSingleNode("AmbColumn").InnerText;
                // A saved column is accepted only if the current Header contains it. Otherwise the
                // default chosen by UpdateHeader (for example a name starting with "amb") stays.
                if (!string.IsNullOrEmpty(amb) && Header.IndexOf(amb) >= 0)
                {
                    AmbColumn = amb;
                }

                var time = model.SelectSingleNode("TimeColumn").InnerText;
                if (!string.IsNullOrEmpty(time) && Header.IndexOf(time) >= 0)
                {
                    TimeColumn = time;
                }
            }

            // Selections are restored as saved and are not intersected with the candidate lists
            // here. Trimming happens at the next OnSensorListUpdate or OnPlatformChanged.
            Hotspots = model.SelectSingleNode("Hotspots").RestoreStringListFromXml();
            AmbSensors = model.SelectSingleNode("AmbSensors").RestoreStringListFromXml();
            SkinSensors = model.SelectSingleNode("SkinSensors").RestoreStringListFromXml();

            DoSkin = model.SelectSingleNode("DoSkin").InnerText.ToBoolean();
            DoAmbient = model.SelectSingleNode("DoAmbient").InnerText.ToBoolean();

            var sMethod = model.SelectSingleNode("SkinSolutionMethod").InnerText;
            SkinSolutionMethod = (SolutionMethod)Enum.Parse(typeof(SolutionMethod), sMethod);

            var aMethod = model.SelectSingleNode("AmbSolutionMethod").InnerText;
            AmbSolutionMethod = (SolutionMethod)Enum.Parse(typeof(SolutionMethod), aMethod);

            SkinSensorPeriod = model.SelectSingleNode("SkinSensorPeriod").InnerText.ToUnsignedInteger();
            AmbSensorPeriod = model.SelectSingleNode("AmbSensorPeriod").InnerText.ToUnsignedInteger();
            SteadyPeriod = model.SelectSingleNode("SteadyPeriod").InnerText.ToUnsignedInteger();

            ReferenceAmbient = float.Parse(model.SelectSingleNode("ReferenceAmbient").InnerText);

            var sFilter = model.SelectSingleNode("SkinFilterType").InnerText;
            SkinFilterType = (FilterType)Enum.Parse(typeof(FilterType), sFilter);

            var aFilter = model.SelectSingleNode("AmbFilterType").InnerText;
            AmbFilterType = (FilterType)Enum.Parse(typeof(FilterType), aFilter);

            KFoldEvalSteady = model.SelectSingleNode("KFoldEvalSteady").InnerText.ToBoolean();

            KFoldEvalFull = model.SelectSingleNode("KFoldEvalFull").InnerText.ToBoolean();

            DynamicEstimation = model.SelectSingleNode("DynamicEstimation").InnerText.ToBoolean();

            // Clears the dirty flag that the assignments above set whenever a handler was
            // attached.
            HasChanges = false;
        }

        /// <summary>
        /// Builds a fresh document each time and overwrites FileName. Elements are found by name on
        /// read, so their order here does not matter to ReadXml.
        /// </summary>
        public void WriteXml()
        {
            XmlDocument tempDoc = new XmlDocument();
            XmlNode root = tempDoc.CreateElement("SettingsModel");
            XmlAttribute path = tempDoc.CreateAttribute("Path");
            path.Value = FileName;

            tempDoc.AppendChild(root);
            // Written as the enum name, which ReadXml turns back into a value with Enum.Parse.
            tempDoc.CreateElement(root, "EstimationMode", this.EstimationMode.ToString());
            tempDoc.CreateElement(root, "InputDir", InputDir);
            tempDoc.CreateElement(root, "AmbColumn", AmbColumn);
            tempDoc.CreateElement(root, "TimeColumn", TimeColumn);

            // Lists are written through the collection helper, and ReadXml reads them back with
            // RestoreStringListFromXml.
            tempDoc.CreateElementFromCollection(root, "Hotspots", Hotspots);
            tempDoc.CreateElementFromCollection(root, "AmbSensors", AmbSensors);
            tempDoc.CreateElementFromCollection(root, "SkinSensors", SkinSensors);

            tempDoc.CreateElement(root, "DoSkin", DoSkin);
            tempDoc.CreateElement(root, "DoAmbient", DoAmbient);

            tempDoc.CreateElement(root, "SkinSolutionMethod", SkinSolutionMethod);
            tempDoc.CreateElement(root, "AmbSolutionMethod", AmbSolutionMethod);

            tempDoc.CreateElement(root, "SkinSensorPeriod", SkinSensorPeriod);
            tempDoc.CreateElement(root, "AmbSensorPeriod", AmbSensorPeriod);
            tempDoc.CreateElement(root, "SteadyPeriod", SteadyPeriod);

            tempDoc.CreateElement(root, "ReferenceAmbient", ReferenceAmbient);

            tempDoc.CreateElement(root, "SkinFilterType", SkinFilterType);
            tempDoc.CreateElement(root, "AmbFilterType", AmbFilterType);

            tempDoc.CreateElement(root, "KFoldEvalSteady", KFoldEvalSteady);
            tempDoc.CreateElement(root, "KFoldEvalFull", KFoldEvalFull);

            tempDoc.CreateElement(root, "DynamicEstimation", DynamicEstimation);
            tempDoc.Save(FileName);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// OnPropertyChanged
        /// </summary>
        /// <param name="propertyName">propertyName</param>
        /// <param name="updateHasChanges">set HasChanges when true</param>
        protected void OnPropertyChanged(string propertyName, bool updateHasChanges = true)
        {
            if (PropertyChanged != null)
            {
                if (updateHasChanges) HasChanges = true;
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// called when input dir property changed
        /// </summary>
        /// <param name="newDir">new input dir</param>
        private void OnInputDirChanged(string newDir)
        {
            if (string.IsNullOrEmpty(newDir)) { return; }  //do nothing if new path name is empty
            if (!System.IO.Directory.Exists(newDir)) { return; }    //do nothing, keep current Items strings

            try
            {
                // Only *.csv files directly in the folder are read, not those in subfolders. A
                // folder with none makes UpdateColumnsFrom return false.
                string[] files = System.IO.Directory.GetFiles(newDir, "*.csv");
                if (!UpdateColumnsFrom(files)) { return; }
            }
            catch (System.Exception ex)
            {
                if (!ex.Message.IsEmpty())
                    MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Searches csv files for header and build columns list (items) from this for all headers from the list of csv files.
        /// Throw exception and do nothing if something goes wrong.
        /// </summary>
        /// <param name="files">Csv files paths</param>
        /// <returns>True if updated</returns>
        private bool UpdateColumnsFrom(string[] files)
        {
            List<string> commonHeader = null;
            foreach (string filepath in files)
            {
                {
                    List<string> header = CSVUtils.ReadHeader(filepath);

                    // For example, a file read as a single column (for example one using a
                    // different delimiter) yields fewer than 2 entries and aborts the whole
                    // update.
                    if (header.Count < 2) //less than 2 columns is trouble
                    {
                        string str = "Error, failed to read proper CSV header from " + filepath;
                        Console.WriteLine(str);
                        throw new Exception(str);  //do nothing
                    }

                    if (commonHeader == null)
                    {
                        commonHeader = header;
                        continue; //commonHeader = currentHaders, there is no need to compare on this iteration, proceed
                    }

                    //check files has the same columns
                    if (!commonHeader.SequenceEqual(header))
                    {
                        string str = "CSV header mismatch in data files, two different headers found\n";
                        // files[0] is named because the reference header always comes from the
                        // first file.
                        str += "files:\n" + files[0] + "\n" + filepath + "\n";

                        if (commonHeader.Count == header.Count)
                        {
                            int count = 0;
                            str += "\n\nDisplaying first 3 differences ...\n";
                            // Lists at most 3 differing positions. Comparing [time,a,b,c,d] with
                            // [time,x,y,z,w] reports indices 1, 2 and 3 only.
                            for (int j = 0; j < commonHeader.Count && (count < 3); ++j)
                            {
                                if (!commonHeader[j].Equals(header[j]))
                                {
                                    ++count;
                                    str += "at index  " + j + ": " + commonHeader[j] + "," + header[j] + "\n";
                                }
                            }
                        }
                        else
                        {
                            str += "Header count mismatch." +
                                "CSV files has different number of columns";
                        }
                        str += "\n";
                        Console.WriteLine("Error.\n" + str + "All files are expected to have the same column names.");
                        throw new Exception(str);  //do nothing
                    }
                }
            }
            if (commonHeader == null) return false;
            // Reached only after every file has matched, so a mismatch anywhere leaves the earlier
            // lists in place.
            UpdateHeader(commonHeader);
            return true;
        }

        /// <summary>
        /// Update Header columns items in the model.
        /// Throw no exceptions
        /// </summary>
        private void UpdateHeader(List<string> commonHeader)
        {
            Header = commonHeader;

            //remove empty and more
            var filteredHeader = new List<string>(commonHeader);   //copy list
            // For example, ["time","","amb","|","t1"] becomes Items ["time","amb","t1"], while
            // Header keeps all five entries for position lookup.
            filteredHeader.RemoveAll(str => str.CompareTo("") == 0);
            filteredHeader.RemoveAll(str => str.CompareTo("|") == 0);
            Items = filteredHeader;

            TimeItems = new List<string>(Items);

            var ambItems = new List<string>(Items);
            // With the Items above, AmbItems becomes ["","time","amb","t1"].
            ambItems.Insert(0, "");    //insert empty string at front (optional ambient column)            
            AmbItems = new List<string>(ambItems);
            // Runs with the old column choices. If the defaults below change a column, that setter
            // runs the update again.
            OnSensorListUpdate();

            //Use default time source
            if (string.IsNullOrEmpty(TimeColumn) | (filteredHeader.IndexOf(TimeColumn) < 0))
            {
                // Keeps the current column if it still exists. Otherwise it takes the first name
                // starting with "time" in any case, such as "Timestamp", or null if there is none.
                TimeColumn = filteredHeader.FirstOrDefault(x => x.StartsWith("time", StringComparison.OrdinalIgnoreCase));
            }

            //Use default ambient source
            if (string.IsNullOrEmpty(AmbColumn) | (filteredHeader.IndexOf(AmbColumn) < 0))
            {
                // Same rule for ambient, with the prefix "amb": for example "Ambient_C" is picked.
                AmbColumn = filteredHeader.FirstOrDefault(x => x.StartsWith("amb", StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>
        /// With Items [time,amb,t1,t2], TimeColumn "time" and AmbColumn "amb", skin candidates
        /// become [amb,t1,t2] while ambient and hotspot candidates become [t1,t2].
        /// </summary>
        private void OnSensorListUpdate()
        {
            var thCandidateSources = new List<string>(Items);

            if (!string.IsNullOrEmpty(TimeColumn))
            {
                thCandidateSources.RemoveAll(str => str.CompareTo(TimeColumn) == 0);
            }

            SkinSensorsAll = new List<string>(thCandidateSources);

            if (!string.IsNullOrEmpty(AmbColumn))
            {
                thCandidateSources.RemoveAll(str => str.CompareTo(AmbColumn) == 0);
            }

            // AmbSensorsAll and HotspotsAll are given the same list instance.
            AmbSensorsAll = thCandidateSources;
            HotspotsAll = thCandidateSources;

            // remove items that are absent in new thCandidateSources
            AmbSensors = AmbSensors.Intersect(AmbSensorsAll).ToList();
            Hotspots = Hotspots.Intersect(HotspotsAll).ToList();
            SkinSensors = SkinSensors.Intersect(SkinSensorsAll).ToList();
        }

        /// <summary>
        /// Public, so callers can refresh after the platform data changes. It does nothing outside
        /// platform mode.
        /// </summary>
        public void OnPlatformChanged()
        {
            // Update resource lists if mode is ESTIMATE_USING_PLATFORM
            if (_EstimationMode != EstimationMode.ESTIMATE_USING_PLATFORM)
            {
                return;
            }

            // A null platform clears every candidate list and every selection.
            if (_Platform == null)
            {
                SkinSensorsAll = new List<string>();
                AmbSensorsAll = new List<string>();
                HotspotsAll = new List<string>();
                SkinSensors = new List<string>();
                Hotspots = new List<string>();
                AmbSensors = new List<string>();
                return;
            }

            // All thermal sensor names, skin points and ambient point from current platform
            SkinSensorsAll = Platform.ThermalSensorNames.OrderBy(x => x, new AlphaNumericComparer()).ToList();
            AmbSensorsAll = SkinSensorsAll.OrderBy(x => x, new AlphaNumericComparer()).ToList();
            HotspotsAll = Platform.FrontSkinPointNames
                .Concat(Platform.BackSkinPointNames).OrderBy(x => x, new AlphaNumericComparer()).ToList();

            // Drops selections that the new platform does not offer, as OnSensorListUpdate does in
            // data mode.
            SkinSensors = SkinSensors.Intersect(SkinSensorsAll).ToList();
            Hotspots = Hotspots.Intersect(HotspotsAll).ToList();
            AmbSensors = AmbSensors.Intersect(AmbSensorsAll).ToList();
        }

        /// <summary>Validate config and throw exception if something wrong</summary>
        public void CheckConfig()
        {
            if (this.EstimationMode == EstimationMode.ESTIMATE_USING_DATA)
            {
                if (string.IsNullOrEmpty(InputDir) || !Directory.Exists(InputDir))
                {
                    throw new Exception("Please select input directory with measurements in .csv files.");
                }

                if (string.IsNullOrEmpty(TimeColumn) || Header.IndexOf(TimeColumn) < 0)
                {
                    throw new Exception("Please select time column name.");
                }

                // An ambient column is needed for ambient estimation, and also for skin estimation
                // with the SINGLE method.
                if (DoAmbient || SkinSolutionMethod == SolutionMethod.SINGLE)
                {
                    if (Header.IndexOf(AmbColumn) < 0)
                    {
                        throw new Exception("Please specified ambient column name.");
                    }
                }
            }
            // Check presence of use cases for preSi mode
            if ((EstimationMode == EstimationMode.ESTIMATE_USING_PLATFORM)
                && (Platform != null)
                && (!Platform.GetPowerProfileUseCases().Any(x => !x.IsPredefined()))
                )
            {
                throw new Exception("No use cases defined in the platform.\nPlease add use cases definitions to platform characterization first.");
            }

            // At least one kind of estimation must be enabled, and each enabled kind needs a
            // non-empty selection below.
            if (!DoAmbient && !DoSkin)
            {
                throw new Exception("Please select skin hotspots or ambient estimation parameters.");
            }

            if (DoAmbient && AmbSensors.Count == 0)
            {
                throw new Exception("Please select list of sensors for ambient estimation.");
            }

            if (DoSkin)
            {
                if (Hotspots.Count == 0)
                {
                    throw new Exception("Please select list of skin hotspots to estimate.");
                }

                if (SkinSensors.Count == 0)
                {
                    throw new Exception("Please select list of sensors for skin hotspot estimation.");
                }
            }
        }
    }
}
