using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Intel.NORLAVEX.Common;
using Intel.NORLAVEX.Common.Commands;
using Intel.NORLAVEX.Common.Extensions;
using Intel.NORLAVEX.Common.Interfaces;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.Common.PlotUtils;
using Intel.NORLAVEX.Common.Utilities.Binding;
using Intel.NORLAVEX.TTC.Enums;
using Intel.NORLAVEX.TTC.Interfaces;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.TTC.Interfaces.Results;
using Intel.NORLAVEX.TTC.Models;
using LineStyle = Intel.NORLAVEX.TTC.Interfaces.LineStyle;
using DataPoint = Intel.NORLAVEX.Common.Models.DataPoint;

namespace Intel.NORLAVEX.TTC.ViewModels
{
    /// <summary>
    /// Charts one or more results sets and keeps per-results selectable trace lists, threshold
    /// crossings and trace prefs in step with the plot's series.
    /// </summary>
    public class ResultsViewModel : ChartViewModelBase
    {
        #region Constants
        /// <summary>
        /// Y value to use for a thermal event if there are no multi-results being displayed
        /// </summary>
        private const int THERMAL_EVENT_Y_VALUE = 1;
        /// <summary>
        /// Y Value multiplier to use for a thermal event if there are multiple results being displayed
        /// </summary>
        private const int THERMAL_EVENT_Y_MULTIPLIER = 2;
        /// <summary>
        /// The string to display in the results name when multiple results been charted
        /// </summary>
        private const string MULTIPLE_RESULTS_TITLE = "Multiple Results Charted";
        #endregion


        #region Events
        /// <summary>
        /// TransientTraceIsSelectedChanged event
        /// </summary>
        public event TransientTraceIsSelectedChangedHandler TransientTraceIsSelectedChanged;

        /// <summary>
        /// ResultsTraceDisplayActivated event
        /// </summary>
        public event ResultsTraceDisplayActivatedHandler ResultsTraceDisplayActivated;

        #endregion


        #region Delegated Commands
        /// <summary>
        /// Gets or sets the SaveCommand object
        /// </summary>
        public ICommand SaveCommand { get; set; }

        /// <summary>
        /// Gets or sets the ResetAxesCommand
        /// </summary>
        public ICommand ResetAxesCommand { get; set; }

        /// <summary>
        /// Gets or sets the RemoveResultsCommand object
        /// </summary>
        public ICommand RemoveResultsCommand { get; set; }

        /// <summary>
        /// Gets or sets the SaveTraceSelectionsCommand
        /// </summary>
        public ICommand SaveTraceSelectionsCommand { get; set; }

        /// <summary>
        /// Gets or sets the ResetTraceSelectionsCommand
        /// </summary>
        public ICommand ResetTraceSelectionsCommand { get; set; }
        #endregion


        #region Fields
        /// <summary>
        /// Backing variable for the IsMultiResultMode flag
        /// </summary>
        private bool _isMultiResultMode;

        /// <summary>
        /// Backing flag as to whether to display the ambient temperature trace
        /// </summary>
        private bool _displayAmbientTemperatureTrace;

        /// <summary>
        /// The trace selection preferences
        /// </summary>
        public TraceSelectionPrefs TracePrefs;

        /// <summary>
        /// Backing field flag as to whether to display the power profile traces
        /// </summary>
        private bool _displayPowerProfileTraces = true;
        #endregion


        #region Interface Properties
        /// <summary>
        /// Enumerator class to simulate three Y-axes
        /// </summary>
        public enum YAxis
        {
            /// <summary>
            /// Primary Y Axis
            /// </summary>
            PrimaryYAxis,
            /// <summary>
            /// Secondary Y Axis
            /// </summary>
            SecondaryYAxis,
            /// <summary>
            /// Thermal event Y Axis
            /// </summary>
            ThermalEventYAxis
        }

        /// <summary>
        /// Gets or sets whether to display the ambient temperature trace
        /// </summary>
        public bool DisplayAmbientTemperatureTrace
        {
            get
            {
                return _displayAmbientTemperatureTrace;
            }
            set
            {
                if (_displayAmbientTemperatureTrace != value)
                {
                    _displayAmbientTemperatureTrace = value;
                    // Notifies at once. The chart update is deferred through InvokeDelayedAction
                    // and runs only when the value changes.
                    NotifyPropertyChanged("DisplayAmbientTemperatureTrace");

                    InvokeDelayedAction(OnDisplayAmbientTemperatureTraceChanged);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether to display the power profile trace
        /// </summary>
        public bool DisplayPowerProfileTraces
        {
            get
            {
                return _displayPowerProfileTraces;
            }
            set
            {
                if (_displayPowerProfileTraces != value)
                {
                    _displayPowerProfileTraces = value;
                    NotifyPropertyChanged("DisplayPowerProfileTraces");

                    InvokeDelayedAction(OnDisplayPowerProfileTracesChanged);
                }
            }
        }

        /// <summary>
        /// Gets or sets a flag as to whether this is a multi-result mode
        /// </summary>
        public bool IsMultiResultMode
        {
            get
            {
                return _isMultiResultMode;
            }

            set
            {
                if (_isMultiResultMode != value)
                {
                    _isMultiResultMode = value;
                    NotifyPropertyChanged("IsMultiResultMode");

                    // The title and series names update later, after the add or remove that
                    // changed the mode has finished.
                    InvokeDelayedAction(ProcessIsMultiResultModeChanged);
                }
            }
        }

        /// <summary>
        /// Gets or sets the main ICalculatedResults object
        /// </summary>
        public ICalculatedResults MainCalculatedResults
        {
            get 
            { 
                // The main results are always the first entry, or null when the list is empty.
                return CalculatedResultsList.Count > 0 ? CalculatedResultsList[0] : null; 
            }

            set
            {
                // A non-null value replaces slot 0, or becomes the first entry when the list is
                // empty. A null value on an empty list adds nothing and clears ResultsName.
                if (CalculatedResultsList.Count > 0)
                {
                    CalculatedResultsList[0] = value;
                }
                else if (value != null)
                {
                    AddCalculatedResults(value);    
                }

                ResultsName = IsMultiResultMode ? MULTIPLE_RESULTS_TITLE : value != null ? value.ShortName : string.Empty;
            }
        }
        #endregion


        #region Serialized Properties
        /// <summary>
        /// Gets the list of chart ICalculatedResults objects
        /// </summary>
        public ObservableCollection<ICalculatedResults> CalculatedResultsList { get; private set; }

        /// <summary>
        /// Gets or sets a two-dimensional dictionary of traces for a results object by transient trace type
        /// </summary>
        public Dictionary<ICalculatedResults, Dictionary<TransientTraceType, ObservableCollection<TransientTraceItem>>> SelectableTraceLists { get; set; }

        /// <summary>
        /// Gets or sets the dictionary of threshold points for thresholdable transient traces
        /// </summary>
        public Dictionary<TransientTraceItem, IDataPoint> ThresholdPoints { get; set; }

        /// <summary>
        /// Gets or sets the series of charted threshold crossing points
        /// </summary>
        public ObservableSeries ThresholdPointSeries { get; set; }

        /// <summary>
        /// Gets whether the current results need saving
        /// </summary>
        public bool ResultsNeedSaving
        {
            get
            {
                return MainCalculatedResults != null && !MainCalculatedResults.HasBeenSaved;
            }
        }

        /// <summary>
        /// Gets a reference to the instantiated PlotModel object
        /// </summary>
        public PlotModel PlotModel { get; protected set; }
        #endregion


        #region Class Properties
        /// <summary>
        /// Gets or sets the ObservableSeries object representing thermal events on the Results chart
        /// </summary>
        private Dictionary<ICalculatedResults, TransientTraceItem> ChartedThermalEventSeries { get; set; }

        /// <summary>
        /// Gets or sets the series representing the ambient temperatures
        /// </summary>
        private Dictionary<ICalculatedResults, TransientTraceItem> ChartedAmbientSeries { get; set; }
        #endregion


        #region Creation Methods
        public ResultsViewModel()
        {
            SaveCommand = new DelegateCommand(DoSaveResults, CanDoSaveResults);
            ResetAxesCommand = new DelegateCommand(DoResetAxes, param => true);
            RemoveResultsCommand = new DelegateCommand(DoRemoveResults, param => true);
            SaveTraceSelectionsCommand = new DelegateCommand(DoSaveTraceSelections, param => true);
            ResetTraceSelectionsCommand = new DelegateCommand(DoResetTraceSelections, param => true);
            
            CalculatedResultsList = new ObservableCollection<ICalculatedResults>();

            SelectableTraceLists = new Dictionary<ICalculatedResults, Dictionary<TransientTraceType, ObservableCollection<TransientTraceItem>>>();
            ThresholdPoints = new Dictionary<TransientTraceItem, IDataPoint>();
            TracePrefs = new TraceSelectionPrefs();

            PlotModel = new PlotModel();
            InitPlotModel();

            // Binds the initial collection to the plot. ResetChartedCollections binds a new one on
            // each load.
            ObservableSeriesAdapter.SetSeriesToPlotModel(PlotModel, ChartedSeriesCollection);
        }
        #endregion
        
        
        #region Destruction
        #endregion

        
        #region Notification Methods
        #endregion
        
        
        #region Interface Methods
        /// <summary>
        /// Adds specificied ICalculatedResults object
        /// </summary>
        /// <param name="results">ICalculatedResults object to be added</param>
        public void AddCalculatedResults(ICalculatedResults results)
        {
            AddingOrRemovingCalculatedResults = true;
            
            // Becomes multi mode when the second results set arrives. The field changes at once,
            // so the titles built below for the new results already carry the "n) " prefix.
            if (CalculatedResultsList.Count == 1)
            {
                IsMultiResultMode = true;
            }

            // MultiIdentifier is the 1-based position the results are about to take. With two
            // results already listed, the new one gets 3.
            results.MultiIdentifier = CalculatedResultsList.Count + 1;
            
            IEnumerable<TransientTraceType> selectableTraceTypes = GetSelectableTraceTypes();
            Dictionary<TransientTraceType, ObservableCollection<TransientTraceItem>> selectableLists = new Dictionary<TransientTraceType, ObservableCollection<TransientTraceItem>>();
            selectableTraceTypes.Apply(traceType => selectableLists.Add(traceType, new ObservableCollection<TransientTraceItem>()));
            // GetSelectableTraceTypes leaves out Threshold. Its list is added here because
            // AddThresholdListEntry, RemoveSeries and the selection handler all index it directly.
            selectableLists[TransientTraceType.ThresholdEvents] = new ObservableCollection<TransientTraceItem>();

            // Must be added before CreateResultsSelectableTraceLists, which indexes
            // SelectableTraceLists by these results. Adding the same results twice throws from
            // Dictionary.Add.
            SelectableTraceLists.Add(results, selectableLists);

            CreateResultsSelectableTraceLists(results);

            CalculatedResultsList.Add(results);

            // Only results after the first are charted here. The first results never have their
            // series selected by this method.
            if (results != MainCalculatedResults)
            {
                ChartResultsThermalEvents(results);

                if (!ApplyTracePrefsToResults(results))
                {
                    ChartResultsDefaultSeries(results);
                }

                if (DisplayAmbientTemperatureTrace)
                {
                    ChartResultsAmbientTemperature(results);
                }

                ResetAxes();
            }

            AddingOrRemovingCalculatedResults = false;
            // A new instance, so that the trace panel bound to it re-reads the results' lists.
            SelectableTraceLists = new Dictionary<ICalculatedResults, Dictionary<TransientTraceType, ObservableCollection<TransientTraceItem>>>(SelectableTraceLists);
            NotifyPropertyChanged("SelectableTraceLists");
        }

        /// <summary>
        /// Removes the specified ICalculatedResults object
        /// </summary>
        /// <param name="results">The results to be removed</param>
        public void RemoveCalculatedResults(ICalculatedResults results)
        {
            // The main results are never removed here, so the list never becomes empty.
            if (results == MainCalculatedResults) return;

            if (CalculatedResultsList.Count == 1) return;

            AddingOrRemovingCalculatedResults = true;

            // Dropping to a single results set leaves multi-result mode before the removal.
            if (CalculatedResultsList.Count == 2)
            {
                IsMultiResultMode = false;
            }

            CalculatedResultsList.Remove(results);

            // Keeps MultiIdentifier equal to the 1-based list position and retitles any shifted
            // results. Example: removing the second of three makes the third's identifier 2, so
            // its titles become "2) ...". When only one results set remains, the multi-mode change
            // retitles it instead.
            if (CalculatedResultsList.Count > 1)
            {
                CalculatedResultsList.Apply(item =>
                {
                    int trueIdentifier = CalculatedResultsList.IndexOf(item) + 1;
                    if (item.MultiIdentifier == trueIdentifier) return;

                    item.MultiIdentifier = trueIdentifier;
                    UpdateSeriesNames(item);
                });
            }

            // Clean up all items associated with the removed results
            if (ChartedThermalEventSeries.ContainsKey(results))
            {
                RemoveSeries(ChartedThermalEventSeries[results]);
            }

            if (ChartedAmbientSeries.ContainsKey(results))
            {
                RemoveSeries(ChartedAmbientSeries[results]);
            }

            Dictionary<TransientTraceType, ObservableCollection<TransientTraceItem>> selectableTraces = SelectableTraceLists[results];

            // Each item is deselected before its handlers are unhooked, so the selection handler
            // still removes its charted series. The Threshold list holds the same items as the
            // other lists, so it is only cleared.
            selectableTraces.Keys.Apply(key =>
                {
                    if (key != TransientTraceType.ThresholdEvents)
                    {
                        selectableTraces[key].Apply(item =>
                            {
                                item.IsSelected = false;
                                item.PropertyChanged -= SelectableList_OnPropertyChanged;
                                item.ThresholdStateChanged -= SelectableList_OnThresholdStateChanged;
                            });
                    }

                    selectableTraces[key].Clear();
                });

            selectableTraces.Clear();
            
            SelectableTraceLists.Remove(results);

            ResetAxes();

            AddingOrRemovingCalculatedResults = false;
            // A new instance, so that the trace panel bound to it re-reads the results' lists.
            SelectableTraceLists = new Dictionary<ICalculatedResults, Dictionary<TransientTraceType, ObservableCollection<TransientTraceItem>>>(SelectableTraceLists);
            NotifyPropertyChanged("SelectableTraceLists");
        }

        /// <summary>
        /// Saves results to a new location with a new name
        /// </summary>
        /// <param name="newPath"></param>
        public void SaveResultsAs(string newPath)
        {
            // Requires main results. The path is split into folder and file name before saving.
            MainCalculatedResults.FolderPath = Path.GetDirectoryName(newPath);
            MainCalculatedResults.FileName = Path.GetFileName(newPath);
            MainCalculatedResults.Save();

            SaveCommand.CanExecute(null);
        }

        /// <summary>
        /// There is no refresh for run results view model
        /// </summary>
        public override void Refresh() { }

        /// <summary>
        /// This method is a convenience method that is used to reset the transient series 
        /// traces for the Results chart.
        /// </summary>
        public void ResetChartedTraces()
        {
            // Clears the plot and rebuilds everything through Reload, since Load does nothing once
            // loaded.
            PlotModel.Series.Clear();

            Reload();
        }
        #endregion


        #region Private Properties
        #endregion
        
        
        #region Private Methods
        /// <summary>
        /// Loads all the necessary resources into the view model for display
        /// and associates them with the view(window) 
        /// </summary>
        protected override void DoLoad()
        {
            AddingOrRemovingCalculatedResults = true;
            // Replacing the charted collections first means that when
            // CreateAllSelectableTraceLists deselects reused items, RemoveSeries finds nothing to
            // remove. These thermal-event and ambient dictionaries are only created here, so Load
            // must run before any charting.
            ResetChartedCollections();

            CreateAllSelectableTraceLists();

            base.DoLoad();
            AddingOrRemovingCalculatedResults = false;
        }

        /// <summary>
        /// Sets the axis limits for the X axis of the results plot 
        /// </summary>
        protected void SetXAxisMaximumAndMinimums()
        {
            // Times are taken as ascending, using the first and last values. Every results set
            // needs at least one time, or First/Min throw. Example: times 0.5–120.2 with a margin
            // of 5 give -4.5 → -5 and 125.2 → 126.
            double newMinimum = CalculatedResultsList.Min(item => item.Times.First()) - XAxisMargin;
            double newMaximum = CalculatedResultsList.Max(item => item.Times.Last()) + XAxisMargin;

            CurrentXAxisMinimum = Math.Floor(newMinimum);
            CurrentXAxisMaximum = Math.Ceiling(newMaximum);
        }

        /// <summary>
        /// Gets the default list of traces to display
        /// </summary>
        protected override void ChartAllDefaultSeries(bool usePrefs=true)
        {
            // Setting these flags runs their change handlers only if the value actually changes.
            DisplayAmbientTemperatureTrace = false;
            DisplayPowerProfileTraces = true;

            CalculatedResultsList.Apply(results =>
                {
                    ChartResultsThermalEvents(results);

                    if (!usePrefs || !ApplyTracePrefsToResults(results))
                    {
                        ChartResultsDefaultSeries(results);
                    }
                });

            SetXAxisMaximumAndMinimums();
        }

        /// <summary>
        /// Sets the axis limits for the Y axis of the results plot 
        /// </summary>
        protected override void SetYAxisMaximumAndMinimums()
        {
            // Thermal-event and threshold series are on this axis too, so they widen the
            // temperature range. Each series on an axis needs at least one point, or Min/Max
            // throw.
            List<ObservableSeries> primarySeries = ChartedSeriesCollection.Where(item => item.AxisName == YAxis.PrimaryYAxis.ToString()).ToList();

            if (primarySeries.Any())
            {
                CurrentPrimaryYAxisMinimum = Math.Floor(primarySeries.Min(series => series.DataSeries.Min(data => data.YValue)) - PrimaryYAxisMargin);
                CurrentPrimaryYAxisMaximum = Math.Ceiling(primarySeries.Max(series => series.DataSeries.Max(data => data.YValue)) + PrimaryYAxisMargin);
            }
            else
            {
                CurrentPrimaryYAxisMinimum = null;
                CurrentPrimaryYAxisMaximum = null;
            }

            List<ObservableSeries> secondarySeries = ChartedSeriesCollection.Where(item => item.AxisName == YAxis.SecondaryYAxis.ToString()).ToList();

            if (secondarySeries.Any())
            {
                // The power axis is rounded to one decimal instead of whole units. Example:
                // 0.37–12.84 with a margin of 0.5 gives -0.1 and 13.3.
                CurrentSecondaryYAxisMinimum = Math.Round(secondarySeries.Min(series => series.DataSeries.Min(data => data.YValue)) - SecondaryYAxisMargin, 1);
                CurrentSecondaryYAxisMaximum = Math.Round(secondarySeries.Max(series => series.DataSeries.Max(data => data.YValue)) + SecondaryYAxisMargin, 1);
            }
            else
            {
                CurrentSecondaryYAxisMinimum = null;
                CurrentSecondaryYAxisMaximum = null;
            }
        }
        #endregion
        
        
        #region Event Processing Methods
        /// <summary>
        /// Guard method to guarantee that the command can be executed;
        /// called by CanExecute;
        /// determines whether the results need saving
        /// </summary>
        /// <param name="param">Nothing needed</param>
        /// <returns>True if the results need to be saved</returns>
        private bool CanDoSaveResults(object param)
        {
            return ResultsNeedSaving;
        }

        /// <summary>
        /// Saves the results to the User's default folder that was set in preferences
        /// </summary>
        /// <param name="param">Nothing needed</param>
        private void DoSaveResults(object param)
        {
            MainCalculatedResults.Save();
            SaveCommand.CanExecute(null);
        }

        /// <summary>
        /// Resets the x and y axes limits to their default values
        /// </summary>
        /// <param name="param">Nothing passed</param>
        private void DoResetAxes(object param) 
        {
            SetXAxisMaximumAndMinimums();
            SetYAxisMaximumAndMinimums();
        }

        /// <summary>
        /// Removes the specified results object
        /// </summary>
        /// <param name="param">The results to be removed</param>
        private void DoRemoveResults(object param) 
        {
            RemoveCalculatedResults( param as ICalculatedResults );
        }

        /// <summary>
        /// Handles the SaveTraceSelectionsCommand command, more specifically, saves
        /// the current trace selection preferences
        /// </summary>
        /// <param name="param"></param>
        private void DoSaveTraceSelections(object param)
        {
            // Prefs hold one platform. Saving from another platform's main results replaces the
            // stored one after confirmation, and declining saves nothing. With no platform
            // recorded yet, there is no prompt. Results with no characterization file count as
            // platform ''.
            string platform = MainCalculatedResults.CharacterizationFileUsed != null ? MainCalculatedResults.CharacterizationFileUsed.Name : string.Empty;
            if (!TracePrefs.PlatformCharacterizationFilename.Equals("") &&
                platform != TracePrefs.PlatformCharacterizationFilename)
            {
                string warning = string.Format("Main results in window are from platform '{0}'. "
                                                + "Saving trace prefs will remove previously saved prefs for platform '{1}'. "
                                                + "Save trace selections anyway?",
                                                platform, TracePrefs.PlatformCharacterizationFilename);
                if (MessageBoxService.ShowMessageWithConfirmation("Platform change", warning, MessageBoxButton.YesNo))
                {
                    TracePrefs.PlatformCharacterizationFilename = platform;
                }
                else
                {
                    return;
                }
            }
            
            TracePrefs.Save();
        }

        /// <summary>
        /// Clears the trace selection preferences, unselects all traces, and graphs (perhaps) thermal events or ambient temperature
        /// </summary>
        /// <param name="obj">unused parameter</param>
        private void DoResetTraceSelections(object obj)
        {
            // Deselecting each trace lets the selection handler remove its series. Thermal-event
            // and ambient items are not in the selectable lists, so they are removed separately.
            // Defaults are then charted without prefs.
            TracePrefs.Reset();

            CalculatedResultsList.Apply(results =>
                {
                    SelectableTraceLists[results].Keys.Apply(type =>
                        {
                            if (type != TransientTraceType.ThresholdEvents)
                            {
                                SelectableTraceLists[results][type].Apply(trace => trace.IsSelected = false);
                            }
                        });

                    if (ChartedThermalEventSeries.ContainsKey(results))
                    {
                        TransientTraceItem thermalEventsItem = ChartedThermalEventSeries[results];
                        thermalEventsItem.IsSelected = false;
                        RemoveSeries(thermalEventsItem);
                    }

                    if (ChartedAmbientSeries.ContainsKey(results))
                    {
                        TransientTraceItem ambientTraceItem = ChartedAmbientSeries[results];
                        ambientTraceItem.IsSelected = false;
                        RemoveSeries(ambientTraceItem);
                    }
                });

            ChartAllDefaultSeries(false);
        }

        /// <summary>
        /// Method associated with property changed events for individual transient traces selectable items
        /// </summary>
        /// <param name="sender">The selectable item</param>
        /// <param name="args">Event arguments</param>
        private void SelectableList_OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName != "IsSelected") return;

            TransientTraceItem traceItem = (TransientTraceItem)sender;

            AddRemoveSeries(traceItem);

            if (!IsThresholdableTraceType(traceItem.TraceType)) return;

            if (traceItem.IsSelected)
            {
                AddThresholdListEntry(traceItem);
            }
            else if (SelectableTraceLists[traceItem.CalculatedResults][TransientTraceType.ThresholdEvents].Contains(traceItem))
            {
                SelectableTraceLists[traceItem.CalculatedResults][TransientTraceType.ThresholdEvents].Remove(traceItem);
            }

            // Prefs follow only user changes to the main results. Changes made while results are
            // added, removed or loaded are not recorded. On the first such change, every currently
            // selected trace is copied in before this one is applied.
            if (!AddingOrRemovingCalculatedResults && traceItem.CalculatedResults == MainCalculatedResults)
            {
                if (TracePrefs.NeedsInitialization)
                {
                    CopySelectedTracesToPrefs();
                }

                TracePrefs.AddRemoveTrace(traceItem);
            }
        }

        /// <summary>
        /// copies all the selected tarances from the main results into the trace selection prefs object
        /// </summary>
        private void CopySelectedTracesToPrefs()
        {
            if (MainCalculatedResults.CharacterizationFileUsed != null)
            {
                TracePrefs.PlatformCharacterizationFilename = MainCalculatedResults.CharacterizationFileUsed.Name;
            }

            CalculatedResultsList.Apply(results =>
                {
                    // Prefs are for the main results' platform only.
                    if (results != MainCalculatedResults) return;

                    foreach (TransientTraceType type in SelectableTraceLists[results].Keys)
                    {
                        if (type != TransientTraceType.ThresholdEvents)
                        {
                            SelectableTraceLists[results][type].Apply(trace => TracePrefs.AddRemoveTrace(trace));
                        }
                    }
                });

            TracePrefs.NeedsInitialization = false;
        }

        /// <summary>
        /// Method associated with threshold state changes for individual transient trace selectable items
        /// </summary>
        /// <param name="sender">The selectable item</param>
        /// <param name="args">Event arguments</param>
        private void SelectableList_OnThresholdStateChanged(object sender, ThresholdStateChangedEventArgs args)
        {
            TransientTraceItem traceItem = (TransientTraceItem)sender;
            AddRemoveThresholdPlot(traceItem);
        }
        #endregion


        #region Chart methods
        /// <summary>
        /// Selects the traces saved in the trace selection prefs for the given results,
        /// if the results are from the platform the prefs were saved for
        /// </summary>
        /// <param name="calculatedResults">The results to select the traces for</param>
        /// <returns>True if the prefs were applied, or false if not</returns>
        private bool ApplyTracePrefsToResults(ICalculatedResults calculatedResults)
        {
            bool prefsApplied = false;
            Dictionary<TransientTraceType, List<string>> tracesByType = TracePrefs.TracesByType;

            // Prefs apply only when the results came from the platform the prefs were saved for.
            // Results with no characterization file always fall back to the default series.
            if (calculatedResults.CharacterizationFileUsed != null &&
                calculatedResults.CharacterizationFileUsed.Name == TracePrefs.PlatformCharacterizationFilename)
            {
                tracesByType.Keys.Apply(type =>
                    {
                        // Every type stored in the prefs must have a list in SelectableTraceLists,
                        // or the lookup throws. Traces are matched by name, and setting IsSelected
                        // charts them through the selection handler.
                        SelectableTraceLists[calculatedResults][type].Apply(item =>
                            {
                                if (tracesByType[type].Contains(item.Name))
                                {
                                    item.IsSelected = true;
                                }
                            });
                    });

                prefsApplied = true;
            }

            return prefsApplied;
        }

        /// <summary>
        /// Creates new charted series collections and associates them with the plot model
        /// </summary>
        private void ResetChartedCollections()
        {
            ChartedSeriesCollection = new ObservableCollection<ObservableSeries>();
            ObservableSeriesAdapter.SetSeriesToPlotModel(PlotModel, ChartedSeriesCollection);

            ChartedThermalEventSeries = new Dictionary<ICalculatedResults, TransientTraceItem>();
            ChartedAmbientSeries = new Dictionary<ICalculatedResults, TransientTraceItem>();
            // The threshold series belonged to the old collection, and its points to the traces
            // that are now deselected.
            ThresholdPointSeries = null;
            ThresholdPoints.Clear();
        }

        /// <summary>
        /// Returns whether the given transient trace type is thresholdable
        /// </summary>
        /// <param name="tp">the transient trace type</param>
        /// <returns>True if the given transient trace type can return threshold information, or false if not</returns>
        private bool IsThresholdableTraceType(TransientTraceType tp)
        {
            return tp == TransientTraceType.FrontSkinPoints
                || tp == TransientTraceType.BackSkinPoints
                || tp == TransientTraceType.Ambient
                || tp == TransientTraceType.ThermalSensors
                || tp == TransientTraceType.ThermalSources;
        }

        private bool CheckAndSetNamedThreshold(TransientTraceItem item, Dictionary<string, string> infoDict, string thresholdName)
        {
            bool thresholdSet = false;
            double thresholdLimit;
            // True only when the key exists and parses as a double under the current culture.
            // Otherwise the item is left unchanged.
            if (infoDict.ContainsKey(thresholdName) &&
                double.TryParse(infoDict[thresholdName], out thresholdLimit))
            {
                item.ThresholdValue = thresholdLimit;
                item.IsCheckingThreshold = true;
                AddRemoveThresholdPlot(item);
                thresholdSet = true;
            }

            return thresholdSet;
        }

        /// <summary>
        /// Pre-checks the threshold values for threshold trace items with set values in the characterization file
        /// </summary>
        /// <param name="item">the threshold capable traace item to pre-populate</param>
        private void GetThresholdValueFromCharacterization(TransientTraceItem item)
        {
            ITransientCharacterization characterization = item.CalculatedResults.Characterization;
            
            if (characterization == null) return;

            Dictionary<string, string> infoDict = characterization.GetInformationElements();

            // Skin points use fixed keys. Other thresholdable traces first try a key equal to the
            // trace name, then fall back to "Soc Tj Max".
            switch (item.TraceType)
            {
                case TransientTraceType.BackSkinPoints:
                    CheckAndSetNamedThreshold(item, infoDict, "Back T Max");
                    break;
                case TransientTraceType.FrontSkinPoints:
                    CheckAndSetNamedThreshold(item, infoDict, "Display T Max");
                    break;
                default:
                    if (!CheckAndSetNamedThreshold(item, infoDict, item.Name))
                    {
                        CheckAndSetNamedThreshold(item, infoDict, "Soc Tj Max");
                    }
                    break;
            }
        }

        /// <summary>
        /// Adds the given trace item to the thresholdable trace list, if it is not already present.
        /// This value will appear in the listbox of selectable thresholdable traces
        /// </summary>
        /// <param name="item">The <see cref="TransientTraceItem"/> to add to the list</param>
        private void AddThresholdListEntry(TransientTraceItem item)
        {
            // The characterization threshold is read only when the item enters the list.
            // Reselecting an item after deselection reads it again and overwrites any value set
            // meanwhile.
            if (!SelectableTraceLists[item.CalculatedResults][TransientTraceType.ThresholdEvents].Contains(item))
            {
                SelectableTraceLists[item.CalculatedResults][TransientTraceType.ThresholdEvents].Add(item);

                GetThresholdValueFromCharacterization(item);
            }
        }

        /// <summary>
        /// Resets the X and Y axis scales
        /// </summary>
        private void ResetAxes()
        {
            SetXAxisMaximumAndMinimums();
            SetYAxisMaximumAndMinimums();
        }

        /// <summary>
        /// Chart the thermal events
        /// </summary>
        private void ChartResultsThermalEvents(ICalculatedResults results)
        {
            List<IThermalEvent> thermalEvents = results.GetThermalEvents();

            // Results with no thermal events get no series and no ChartedThermalEventSeries entry.
            if (thermalEvents.Count <= 0) return;

            // Order is the index among results that have thermal events. Single mode puts events
            // at y = 1. Multi mode uses order * 2 + 1, giving 1, 3, 5, ... so the rows of
            // different results do not overlap.
            int order = GetThermalEventOrder(results);
            int yValue = IsMultiResultMode ? order * THERMAL_EVENT_Y_MULTIPLIER + 1 : THERMAL_EVENT_Y_VALUE;

            TransientTraceItem traceItem = new TransientTraceItem
            {
                Name = "Thermal Events",
                SeriesTitle = GetThermalEventsSeriesTitle(results, IsMultiResultMode),
                TraceType = TransientTraceType.ThermalEvents,
                ScatterStyle = (ScatterStyle)(order + 1),
                CalculatedResults = results,
                IsSelected = true
            };

            // Each event becomes a point at its time with the event's text as the point's label.
            AddSeries(traceItem, thermalEvents.Select(thermalEvent => (IDataPoint)new DataPoint(thermalEvent.Time, yValue, thermalEvent.ToString())).ToList());
        }

        /// <summary>
        /// Clears all thermal event data from the results view model
        /// </summary>
        private void ClearResultsThermalEvents(ICalculatedResults results)
        {
        }

        /// <summary>
        /// Removes the threshold trace graphic for a given <see cref="TransientTraceItem"/> item
        /// from the plot
        /// </summary>
        /// <param name="item">The <see cref="TransientTraceItem"/> to remove from ChartedSeriesCollection</param>
        private void UnchartThresholdTrace(TransientTraceItem item)
        {
            if (ThresholdPoints.ContainsKey(item))
            {
                ThresholdPoints.Remove(item);
                RebuildThresholdSeries();
            }
        }

        /// <summary>
        /// Finds the point at which the given item crosses its threshold temperature
        /// </summary>
        /// <param name="item">The <see cref="TransientTraceItem"/> containing the target trace data</param>
        /// <returns>An <see cref="IDataPoint"/> containing the X/Y coords of the crossing point</returns>
        private IDataPoint FindThresholdCrossing(TransientTraceItem item)
        {
            ICalculatedResults results = item.CalculatedResults;

            List<IDataPoint> tseries = results.GetTraceSeries(item.TraceType, item.Name);

            // The crossing is the first point strictly above the threshold, so equality does not
            // count. Example: with threshold 45 and values 44.9, 45.0, 45.2, the crossing is 45.2.
            // If the trace never exceeds the threshold, the result is null.
            IDataPoint crossing = tseries.FirstOrDefault(pt => item.ThresholdValue < pt.YValue);

            if (crossing != null && crossing.YValue < item.ThresholdValue)
            {
                crossing = null;
            }

            if (crossing != null)
            {
                // The point is rebuilt with a label giving the trace name, time in seconds and
                // temperature to three decimals.
                crossing = new DataPoint(crossing.XValue, crossing.YValue,
                                             string.Format("{0} threshold reached:\r\nTime = {1} sec\r\nTemperature = {2:0.000}°C",
                                                                        item.Name, crossing.XValue, crossing.YValue));
            }

            return crossing;
        }

        /// <summary>
        /// Determines whether a given item's threshold crossing point has changed
        /// </summary>
        /// <param name="item">The <see cref="TransientTraceItem"/> containing the target trace data</param>
        /// <returns>True if the item requires a re-draw, or false if not</returns>
        private bool ThresholdTraceNeedsUpdate(TransientTraceItem item)
        {
            IDataPoint existingCrossing = ThresholdPoints.ContainsKey(item) ? ThresholdPoints[item] : null;
            IDataPoint newCrossing = FindThresholdCrossing(item);

            // Only the X value is compared, since the first crossing in a fixed trace fixes its Y.
            // A null on either side always counts as changed.
            bool doUpdate = existingCrossing == null || newCrossing == null
                || !(Math.Abs(existingCrossing.XValue - newCrossing.XValue) < double.Epsilon);

            return doUpdate;
        }

        /// <summary>
        /// Rebulds the trace representing all the threshold crossings for items with thresholds & active checking
        /// </summary>
        private void RebuildThresholdSeries()
        {
            // ThresholdPoints may hold null for items that check a threshold but never cross it.
            // Those entries are skipped here but kept as keys.
            List<IDataPoint> newData = new List<IDataPoint>();
            ThresholdPoints.Values.Apply(pt =>
                {
                    if (pt != null)
                    {
                        newData.Add(pt);
                    }
                });

            // The threshold series is created on the first non-empty data, removed when empty, and
            // otherwise given the new data. All thresholds share style index 0.
            InvokeDelayedAction(() =>
                {
                    if (ThresholdPointSeries == null)
                    {
                        if (newData.Count > 0)  // if the situation has not changed, do nothing
                        {
                            const int colorIndex = 0;
                            string lineStyle = Constants.LineStyleNames[colorIndex];
                            string scatterStyle = Constants.ThresholdScatterStyleNames[colorIndex];
                            string legendStyle = Constants.ThresholdScatterLegendStyleNames[colorIndex];

                            ThresholdPointSeries = new ObservableSeries()
                            {
                                Name = "Thresholds",
                                Title = "Thresholds",
                                Type = ObservableSeriesType.Scatter,
                                DataSeries = newData,
                                AxisName = YAxis.PrimaryYAxis.ToString(),
                                PolylineStyle = lineStyle,
                                ScatterDataPointStyle = scatterStyle,
                                LegendItemStyle = legendStyle,
                                Tag = null
                            };

                            ChartedSeriesCollection.Add(ThresholdPointSeries);
                        }
                    }
                    else if (ThresholdPointSeries != null)
                    {
                        if (newData.Count == 0)
                        {
                            ChartedSeriesCollection.Remove(ThresholdPointSeries);
                            ThresholdPointSeries = null;
                        }
                        else
                        {
                            ThresholdPointSeries.DataSeries = newData;
                        }
                    }

                });
        }
        /// <summary>
        /// Updates a static line on the plot to indicate a threshold trace and
        /// its associated threshold crossing (if any)
        /// </summary>
        /// <param name="item">The <see cref="TransientTraceItem"/> containing the relevant trace data</param>
        private void UpdateThresholdTrace(TransientTraceItem item)
        {
            if (ThresholdTraceNeedsUpdate(item))
            {
                ThresholdPoints[item] = FindThresholdCrossing(item);
                RebuildThresholdSeries();
            }
        }

        /// <summary>
        /// returns the index of the given thermal event object
        /// </summary>
        /// <param name="results">the results object to get the index for</param>
        /// <returns>the index of the given thermal event, in the array</returns>
        private int GetThermalEventOrder(ICalculatedResults results)
        {
            //Find things that have thermal events
            List<ICalculatedResults> withEvents = CalculatedResultsList.Where(item => item.GetThermalEvents().Count > 0).ToList();
            
            //Find the order of this item
            return withEvents.IndexOf(results);
        }

        /// <summary>
        /// Populates the DataSeries collection of the ChartedAmbientTempSeries item
        /// We create a transient trace item for the member variable, charted object
        /// list and chart representation.   We populate the multi line box with
        /// default values
        /// </summary>
        /// <param name="results">The results object</param>
        private void ChartResultsAmbientTemperature(ICalculatedResults results)
        {
            // Ambient styling follows MultiIdentifier even in single mode. This does not check
            // whether ambient is already charted for these results.
            TransientTraceItem traceItem = new TransientTraceItem
            {
                Name = "Ambient",
                SeriesTitle = GetSeriesTitle(results.MultiIdentifier, "Ambient", TransientTraceType.Ambient),
                TraceType = TransientTraceType.Ambient,
                LineStyle = (LineStyle)results.MultiIdentifier,
                CalculatedResults = results,
                IsSelected = true
            };

            AddSeries(traceItem, results.GetTraceSeries(TransientTraceType.Ambient));
        }

        private void CreateAllSelectableTraceLists()
        {
            CalculatedResultsList.Apply(results => CreateResultsSelectableTraceLists(results));
        }

        private void CreateResultsSelectableTraceLists(ICalculatedResults results)
        {
            // In single mode every trace uses style 1. In multi mode each results set uses its
            // identifier, so the sets look different.
            LineStyle lineStyle = (LineStyle)(IsMultiResultMode ? results.MultiIdentifier : 1);

            // Populate all of the transient trace lists
            CreateSelectableTraces(results, results.ThermalSensorsNames, TransientTraceType.ThermalSensors, lineStyle);
            CreateSelectableTraces(results, results.ThermalSourceNames, TransientTraceType.ThermalSources, lineStyle);
            CreateSelectableTraces(results, results.FrontSkinPointNames, TransientTraceType.FrontSkinPoints, lineStyle);
            CreateSelectableTraces(results, results.BackSkinPointNames, TransientTraceType.BackSkinPoints, lineStyle);
            CreateSelectableTraces(results, results.SourceNames, TransientTraceType.Sources, lineStyle);
        }

        /// <summary>
        /// Create the selectable traces for and the specified types
        /// </summary>
        /// <param name="results">The Calculated Results object</param>
        /// <param name="traceNames"></param>
        /// <param name="traceType"></param>
        /// <param name="lineStyle"></param>
        private void CreateSelectableTraces(ICalculatedResults results, IEnumerable<string> traceNames, TransientTraceType traceType, LineStyle lineStyle)
        {
            var item = SelectableTraceLists[results][traceType];
            if (item == null) return;

            // On reload the existing items are reused. Handlers are detached before deselecting so
            // the chart and prefs handlers do not run, then re-attached. The -= before += also
            // keeps each handler subscribed once. Names and titles are not rebuilt here.
            if (item.Count != 0)
            {
                item.Apply(transientItem =>
                    {
                        transientItem.PropertyChanged -= SelectableList_OnPropertyChanged;
                        transientItem.ThresholdStateChanged -= SelectableList_OnThresholdStateChanged;
                        transientItem.IsSelected = false;
                        transientItem.PropertyChanged += SelectableList_OnPropertyChanged;
                        transientItem.ThresholdStateChanged += SelectableList_OnThresholdStateChanged;
                    });

                return;
            }

            List<TransientTraceItem> traces = traceNames.Select(traceName => new TransientTraceItem
            {
                Name = traceName,
                SeriesTitle = GetSeriesTitle(results.MultiIdentifier, traceName, traceType),
                TraceType = traceType,
                LineStyle = lineStyle,
                CalculatedResults = results
            }).ToList();

            traces.Apply(trace =>
                {
                    trace.PropertyChanged += SelectableList_OnPropertyChanged;
                    trace.ThresholdStateChanged += SelectableList_OnThresholdStateChanged;
                });

            item.AddRange(traces);
        }

        /// <summary>
        /// Selects a normal set of default traces for a given calculated results set
        /// </summary>
        /// <param name="results">The model container for the given series data</param>
        private void ChartResultsDefaultSeries(ICalculatedResults results)
        {
            // Trace types with no names are harmless, because SelectHighestTrace does nothing when
            // no trace matches. Power profile traces are selected only while they are displayed.
            SelectHighestTrace(results, TransientTraceType.ThermalSensors);

            if (results.ThermalSourceNames.Count > 0)
            {
                SelectHighestTrace(results, TransientTraceType.ThermalSources);
            }

            SelectHighestTrace(results, TransientTraceType.FrontSkinPoints);
            SelectHighestTrace(results, TransientTraceType.BackSkinPoints);

            if (DisplayPowerProfileTraces)
            {
                SelectHighestTrace(results, TransientTraceType.Sources);
            }
        }

        private void SelectHighestTrace(ICalculatedResults results, TransientTraceType traceType)
        {
            TransientTraceItem traceItem = SelectableTraceLists[results][traceType].FirstOrDefault(item => item.Name == results.GetHighestSeriesName(traceType));
            
            if (traceItem != null) 
            { 
                traceItem.IsSelected = true;

                // Raised only when a matching trace was found and selected.
                if (TransientTraceIsSelectedChanged != null) 
                {
                    TransientTraceIsSelectedChanged(this, new TransientTraceIsSelectedChangedEventArgs { TraceType = traceType, CalculatedResults = results });
                }
            }
        }

        /// <summary>
        /// Evaluates the state of a transient trace item and either adds or removes the
        /// threshold data point and tracing from the plot accordingly
        /// </summary>
        /// <param name="traceItem">The <see cref="TransientTraceItem"/> whose state has changed</param>
        private void AddRemoveThresholdPlot(TransientTraceItem traceItem)
        {
            if (traceItem.IsCheckingThreshold)
            {
                UpdateThresholdTrace(traceItem);
            }
            else
            {
                UnchartThresholdTrace(traceItem);
            }
        }

        /// <summary>
        /// Adds or removes a transient trace item's data on the Results charts
        /// </summary>
        /// <param name="traceItem">The TransientTraceItem to add/remove from the results plot</param>
        private void AddRemoveSeries(TransientTraceItem traceItem)
        {
            if (traceItem.IsSelected)
            {
                AddSeries(traceItem, traceItem.CalculatedResults.GetTraceSeries(traceItem.TraceType, traceItem.Name));
            }
            else
            {
                RemoveSeries(traceItem);
            }
        }

        /// <summary>
        /// Creates and adds a transient trace item's data on the Results chart
        /// </summary>
        /// <param name="traceItem">TransientTraceItem to create and add</param>
        private void AddSeries(TransientTraceItem traceItem, List<IDataPoint> seriesData)
        {
            if (seriesData == null) return;

            // Power profile (Source) traces go on the right-hand power axis. Every other type,
            // including thermal events, goes on the temperature axis.
            YAxis yAxis = traceItem.TraceType == TransientTraceType.Sources ? YAxis.SecondaryYAxis :
                (traceItem.TraceType == TransientTraceType.ThermalEvents ? YAxis.PrimaryYAxis : YAxis.PrimaryYAxis);

            // Runs later through InvokeDelayedAction. The axis choice and data are captured now,
            // while styles are read when it runs. LineStyle and ScatterStyle are cast to int and
            // used as indexes, so their values must lie within the Constants style arrays.
            InvokeDelayedAction(() =>
            {
                string lineStyle = Constants.LineStyleNames[(int)traceItem.LineStyle];
                string lineLegendStyle = Constants.LineLegendStyleNames[(int)traceItem.LineStyle];

                string scatterStyle = Constants.ScatterStyleNames[(int)traceItem.ScatterStyle];
                string scatterLegendStyle = Constants.ScatterLegendStyleNames[(int)traceItem.ScatterStyle];

                ObservableSeries newSeries = new ObservableSeries
                {
                    Name = traceItem.Name,
                    Title = traceItem.SeriesTitle,
                    Type = traceItem.TraceType == TransientTraceType.ThermalEvents ? ObservableSeriesType.Scatter : ObservableSeriesType.Line,
                    DataSeries = seriesData,
                    AxisName = yAxis.ToString(),
                    PolylineStyle = lineStyle,
                    ScatterDataPointStyle = scatterStyle,
                    LegendItemStyle = traceItem.TraceType == TransientTraceType.ThermalEvents ? scatterLegendStyle : lineLegendStyle,
                    Tag = traceItem.CalculatedResults
                };

                ChartedSeriesCollection.Add(newSeries);

                // Ambient and other thermalesque traces enter the threshold list when charted,
                // even though ambient items are never in the selectable lists.
                if (!SelectableTraceLists[traceItem.CalculatedResults][TransientTraceType.ThresholdEvents].Contains(traceItem) &&
                    IsThresholdableTraceType(traceItem.TraceType))
                {
                    AddThresholdListEntry(traceItem);
                }

                if (yAxis != YAxis.ThermalEventYAxis)
                {
                    SetYAxisMaximumAndMinimums();
                }

                if (traceItem.TraceType == TransientTraceType.ThermalEvents)
                {
                    // Dictionary.Add throws if these results already have an entry. Each results
                    // set may have only one charted thermal-events item and one ambient item at a
                    // time until RemoveSeries drops it.
                    ChartedThermalEventSeries.Add(traceItem.CalculatedResults, traceItem);
                }
                else if (traceItem.TraceType == TransientTraceType.Ambient)
                {
                    ChartedAmbientSeries.Add(traceItem.CalculatedResults, traceItem);
                }

                if (ResultsTraceDisplayActivated != null && traceItem.TraceType != TransientTraceType.ThresholdEvents)
                {
                    // The sender passed is the trace item, not this view model.
                    ResultsTraceDisplayActivated(traceItem, new ResultsTraceDisplayActivatedEventArgs());
                }
            });
        }

        /// <summary>
        /// Removes a transient trace item's data on the Results chart
        /// </summary>
        /// <param name="traceItem"></param>
        private void RemoveSeries(TransientTraceItem traceItem)
        {
            // Series are found by legend title, not by item, so charted titles must be unique. The
            // "n) " prefix in multi-result mode and the " (TS)"/" (PP)" postfixes keep same-named
            // traces apart. If two series share a title, the first match is removed.
            ObservableSeries targetSeries = ChartedSeriesCollection.FirstOrDefault(series=>series.Title == traceItem.SeriesTitle);

            if (targetSeries == null) return;

            // The threshold point is dropped at once, while the series itself is removed in the
            // delayed action. The threshold list is captured now, since removing the results drops
            // their lists before the action runs.
            UnchartThresholdTrace(traceItem);
            var thresholdList = SelectableTraceLists[traceItem.CalculatedResults][TransientTraceType.ThresholdEvents];

            InvokeDelayedAction(() =>
            {
                ChartedSeriesCollection.Remove(targetSeries);

                if (thresholdList.Contains(traceItem))
                {
                    thresholdList.Remove(traceItem);
                }

                SetYAxisMaximumAndMinimums();

                if (traceItem.TraceType == TransientTraceType.ThermalEvents)
                {
                    ChartedThermalEventSeries.Remove(traceItem.CalculatedResults);
                }

                if (traceItem.TraceType == TransientTraceType.Ambient)
                {
                    ChartedAmbientSeries.Remove(traceItem.CalculatedResults);
                }
            });
        }

        /// <summary>
        /// Handles both the adding and removal of all of the traces to the ChartedSeriesCollection
        /// </summary>
        private void OnDisplayPowerProfileTracesChanged()
        {
            // Only selected power profile traces are affected. Their selection is kept, so turning
            // the flag back on charts them again.
            CalculatedResultsList.Apply(results =>
                {
                    var item = SelectableTraceLists[results][TransientTraceType.Sources];
                    if (item == null) return;

                    item.Apply(traceItem =>
                        {
                            if (!traceItem.IsSelected) return;

                            if (DisplayPowerProfileTraces)
                            {
                                AddSeries(traceItem, results.GetTraceSeries(TransientTraceType.Sources, traceItem.Name));
                            }
                            else
                            {
                                RemoveSeries(traceItem);
                            }
                        });
                });
        }

        /// <summary>
        /// Handles both the addition and removal of the ambient temperature trace to the ChartedSeriesCollection
        /// </summary>
        private void OnDisplayAmbientTemperatureTraceChanged()
        {
            CalculatedResultsList.Apply(results =>
                {
                    // Turning ambient on charts it for every results set. Turning it off removes
                    // only the ones that are charted.
                    if (DisplayAmbientTemperatureTrace)
                    {
                        ChartResultsAmbientTemperature(results);
                    }
                    else if (ChartedAmbientSeries.ContainsKey(results))
                    {
                        RemoveSeries(ChartedAmbientSeries[results]);
                    }
                });
        }

        private void ProcessIsMultiResultModeChanged()
        {
            ResultsName = IsMultiResultMode ? MULTIPLE_RESULTS_TITLE : MainCalculatedResults.ShortName;
            // Only the main results need retitling here. Entering multi mode happens before the
            // second results' lists are built, and those already get prefixed titles. Leaving it
            // always leaves the main results alone, since the main results can never be removed.
            UpdateSeriesNames(MainCalculatedResults);
        }

        /// <summary>
        /// Updates the names for series charted per the given THermalCharacterizationResults object.
        /// Names are updated according to whether results are to be displayed singly or in a set of multiple results
        /// </summary>
        /// <param name="results"></param>
        private void UpdateSeriesNames(ICalculatedResults results)
        {
            Dictionary<TransientTraceType, ObservableCollection<TransientTraceItem>> selectableTraceLists = SelectableTraceLists[results];
            IEnumerable<TransientTraceType> selectableTraceTypes = GetSelectableTraceTypes();

            selectableTraceTypes.Apply(traceType => selectableTraceLists[traceType].Apply(item => item.SeriesTitle = GetSeriesTitle(results.MultiIdentifier, item.Name, traceType)));

            // Only series tagged with these results are retitled; the threshold series has a null
            // tag. Thermal-event and ambient series are matched by name, and their items' titles
            // are kept in step so later removal by title still works.
            ChartedSeriesCollection.Apply(observableSeries =>
                {
                    if (observableSeries.Tag != results) return;

                    if (observableSeries.Name == "Thermal Events")
                    {
                        observableSeries.Title = GetThermalEventsSeriesTitle(results, IsMultiResultMode);
                        ChartedThermalEventSeries[results].SeriesTitle = observableSeries.Title;
                    }
                    else if (observableSeries.Name == "Ambient")
                    {
                        observableSeries.Title = GetSeriesTitle(results.MultiIdentifier, "Ambient", TransientTraceType.Ambient);
                        ChartedAmbientSeries[results].SeriesTitle = observableSeries.Title;
                    }
                    else
                    {
                        TransientTraceItem traceItem = null;

                        // Other series are matched by name across types in enum order, so the
                        // first type with that name wins.
                        GetSelectableTraceTypes().Apply(traceType =>
                        {
                            traceItem = selectableTraceLists[traceType].FirstOrDefault(trace => trace.Name == observableSeries.Name);
                            if (traceItem != null)
                            {
                                return ApplyAction.Break;
                            }

                            return ApplyAction.Continue;
                        });

                        if (traceItem != null) // this check is not required, but is a safe guard
                        {
                            observableSeries.Title = traceItem.SeriesTitle;
                        }
                    }
                });
        }

        /// <summary>
        /// Gets the list of selectable trace types
        /// </summary>
        /// <returns>List of selectable trace types</returns>
        private static IEnumerable<TransientTraceType> GetSelectableTraceTypes()
        {
            // Ambient, thermal-event and threshold traces are charted by this view model rather
            // than chosen from lists, so they have no selectable list.
            List<TransientTraceType> selectableTraceTypes = EnumExtensions.EnumToList<TransientTraceType>();
            selectableTraceTypes.Remove(TransientTraceType.Ambient);
            selectableTraceTypes.Remove(TransientTraceType.ThermalEvents);
            selectableTraceTypes.Remove(TransientTraceType.ThresholdEvents);
            return selectableTraceTypes;
        }

        /// <summary>
        /// Gets the series title for the transient trace in the plot legend
        /// </summary>
        /// <param name="multiIdentifier"></param>
        /// <param name="traceName"></param>
        /// <param name="traceType"></param>
        /// <returns></returns>
        private string GetSeriesTitle(int multiIdentifier, string traceName, TransientTraceType traceType)
        {
            // Example: identifier 2, "CPU", ThermalSource gives "2) CPU (TS)" in multi mode and
            // "CPU (TS)" otherwise.
            return string.Format("{0}{1}{2}", IsMultiResultMode ? string.Format("{0}) ", multiIdentifier) : string.Empty, traceName, GetSeriesTitlePostfix(traceType));
        }

        /// <summary>
        /// Gets the postfix for a series title, which usually identifies the transient trace type
        /// </summary>
        /// <param name="traceType"></param>
        /// <returns></returns>
        private static string GetSeriesTitlePostfix(TransientTraceType traceType)
        {
            switch (traceType)
            {
                case TransientTraceType.ThermalSensors:
                case TransientTraceType.FrontSkinPoints:
                case TransientTraceType.BackSkinPoints:
                case TransientTraceType.Ambient:
                case TransientTraceType.ThermalEvents:
                case TransientTraceType.ThresholdEvents:
                    return string.Empty;
                case TransientTraceType.ThermalSources:
                    return " (TS)";
                case TransientTraceType.Sources:
                    return " (PP)";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Gets the thermal events series title
        /// </summary>
        /// <param name="results"></param>
        /// <param name="isMultiResultMode"></param>
        /// <returns></returns>
        private string GetThermalEventsSeriesTitle(ICalculatedResults results, bool isMultiResultMode)
        {
            // Single mode always shows "Thermal Events". Multi mode adds the "n) " prefix.
            return !isMultiResultMode ? "Thermal Events" : GetSeriesTitle(results.MultiIdentifier, "Thermal Events", TransientTraceType.ThermalEvents);
        }

        /// <summary>
        /// Initializes the plot model with its three axes and associates it to the CalculatedResultsList
        /// </summary>
        private void InitPlotModel()
        {
            // Axis keys must equal the YAxis names that series use as AxisName. The X axis key is
            // "XAxis".
            PlotModel.Axes.Add(new LinearAxis()
            {
                Title = "Temperature (°C)",
                Position = AxisPosition.Left,
                TitleFontWeight = FontWeights.Bold,
                AxisTitleDistance = 15,
                Key = YAxis.PrimaryYAxis.ToString(),
                TitleFontSize = 15
            });

            PlotModel.Axes.Add(new LinearAxis()
            {
                Title = "Power (W)",
                Position = AxisPosition.Right,
                TitleFontWeight = FontWeights.Bold,
                AxisTitleDistance = 15,
                Key = YAxis.SecondaryYAxis.ToString(),
                TitleFontSize = 15,
            });

            PlotModel.Axes.Add(new LinearAxis()
            {
                Title = "Time (s)",
                Position = AxisPosition.Bottom,
                TitleFontWeight = FontWeights.Bold,
                AxisTitleDistance = 15,
                Key = "XAxis",
                TitleFontSize = 15
            });

            // The axes follow the view model's ranges and grid-line choices, so Reset Axes and the
            // chart menu's grid-line toggles reach the plot.
            new CustomBinding(this, PlotModel.Axes[0]).Properties = new[]
            {
                new PropertyBinding("CurrentPrimaryYAxisMinimum", "Minimum"),
                new PropertyBinding("CurrentPrimaryYAxisMaximum", "Maximum"),
                new PropertyBinding("ShowPrimaryYAxisGridLines", "MajorGridlineStyle", new BoolToGridLineStyleConverter()),
            };
            new CustomBinding(this, PlotModel.Axes[1]).Properties = new[]
            {
                new PropertyBinding("CurrentSecondaryYAxisMinimum", "Minimum"),
                new PropertyBinding("CurrentSecondaryYAxisMaximum", "Maximum"),
                new PropertyBinding("ShowSecondaryYAxisGridLines", "MajorGridlineStyle", new BoolToGridLineStyleConverter()),
            };
            new CustomBinding(this, PlotModel.Axes[2]).Properties = new[]
            {
                new PropertyBinding("CurrentXAxisMinimum", "Minimum"),
                new PropertyBinding("CurrentXAxisMaximum", "Maximum"),
                new PropertyBinding("ShowXAxisGridLines", "MajorGridlineStyle", new BoolToGridLineStyleConverter()),
            };

            PlotModel.IsLegendVisible = true;
            PlotModel.LegendPlacement = LegendPlacement.Inside;
            PlotModel.LegendOrientation = LegendOrientation.Horizontal;
            PlotModel.LegendPosition = LegendPosition.RightBottom;
            PlotModel.LegendBorderThickness = 1;
            PlotModel.LegendFontSize = 15;
            PlotModel.LegendBorder = System.Windows.Media.Color.FromRgb(0x00, 0x00, 0x00);
        }
        #endregion
    }
}
