/*
 * Builds a power envelope: for each configured thermal threshold it sweeps one power source from
 * SweepLowerLimit upward and records, at each swept power, how long the calculation engine says
 * the threshold takes to reach its temperature limit. Calculate drives everything. It derives a
 * baseline row and a workload-minus-baseline delta row from the two segments, runs
 * CalcTimeToThreshold per threshold, and collapses BackSkin/FrontSkin point sets into one
 * per-power minimum trace with CalculateConvexHull. A final worst-case trace is taken over all
 * data sets. The delta row is one shared object whose sweep source is overwritten at every step,
 * and cancellation is polled through CancelPending between thresholds and points.
 */
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.TTC.Enums;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.TTC.Interfaces.Engine;
using Intel.NORLAVEX.TTC.Interfaces.PowerProfile;
using Intel.NORLAVEX.TTC.Models.PowerProfile;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Intel.NORLAVEX.TTC.Models.PowerEnvelope
{
    public class PowerEnvelopeCalculatorV2
    {
        public delegate void CancelledCompleteDelegate();

        const string ENVELOPE_RESULTS_FILENAME = "PowerEnvelopeResults.xml";
        const string ENVELOPE_PLOTTED_RESULTS_FILENAME = "PowerEnvelopeResults.csv";

        /// <summary>
        /// Times-to below this are treated as non-positive and ignored when taking per-power
        /// minimums.
        /// </summary>
        const double ENGINE_MIN_TIME_TO = 1e-6;
        /// <summary>
        /// Tolerance for deciding that two data sets hold a point at the same swept power.
        /// </summary>
        const double ENGINE_POINTS_MIN_PROXIMITY = 1e-6;

        /// <summary>
        /// Raised only by the asynchronous path, after Calculate has been abandoned through
        /// UserCancelledException.
        /// </summary>
        public event CancelledCompleteDelegate CancelledComplete;

        public ITransientCharacterization Characterization; 
        public List<PowerEnvelopeThreshold> Thresholds; 

        public string SweepSource { get; set; }
        public double SweepLowerLimit { get; set; }
        public double SweepUpperLimit { get; set; }
        public int SweepStepCount { get; set; }
        public double SweepPowerIncrement
        {
            // Example: limits 0 and 10 with 5 steps give 2, so the sweep visits 0, 2, 4, 6 and 8;
            // the upper limit itself is never swept.
            get { return (SweepUpperLimit - SweepLowerLimit) / SweepStepCount; }
        }
        public double AmbientTemperature { get; set; }
        public IPowerProfileSegment BaselineSegment { get; set; }   // Baseline 
        public IPowerProfileSegment WorkloadSegment { get; set; }   // Use Cases and total power sources values 

        public ICalculationEngine CalculationEngine { get; set; }

        public string BaseDirectory { get; set; }

        PowerEnvelopeResults _finalEnvelopeResults;
        public PowerEnvelopeResults FinalEnvelopeResults
        {
            get { return _finalEnvelopeResults; }
            // Raises PropertyChanged only when the stored reference actually changes, so
            // reassigning the same results object stays silent.
            set { if (_finalEnvelopeResults != value) { _finalEnvelopeResults = value; NotifyPropertyChanged("FinalEnvelopeResults"); } }
        }

        bool _cancelPending;
        public bool CancelPending
        {
            get { return _cancelPending; }
            set { if (_cancelPending != value) { _cancelPending = value; NotifyPropertyChanged("CancelPending"); } }
        }

        bool _Running;
        public bool Running
        {
            get { return _Running; }
            set { if (_Running != value) { _Running = value; NotifyPropertyChanged("Running"); } }
        }
        
        public PowerEnvelopeCalculatorV2()
        {
            Thresholds = new List<PowerEnvelopeThreshold>();
        }

        /// <summary>
        /// Runs on the caller's thread. Exceptions, including UserCancelledException, propagate to
        /// the caller, and CancelPending is not reset before starting.
        /// </summary>
        public void SyncCalculatePowerEnvelope()
        {
            Running = true;

            Calculate();

            Running = false;
        }

        public void AsyncCalculatePowerEnvelope()
        {
            // DoWork runs on a thread-pool thread. Because no RunWorkerCompleted handler is
            // attached, an exception rethrown below is captured by BackgroundWorker rather than
            // reaching this caller.
            var worker = new BackgroundWorker();

            worker.DoWork += (sender, e) =>
            {
                try
                {
                    Running = true;
                    // Clears any earlier cancel request so that a stale flag does not abort this
                    // run at its first check.
                    CancelPending = false;

                    Calculate();

                    Running = false;
                }
                catch (UserCancelledException)
                {
                    // Subscribers hear about the cancellation while Running is still true. No
                    // partial results are published, because Calculate throws before assigning
                    // FinalEnvelopeResults.
                    NotifyCalculatorCancelledComplete();
                    Running = false;
                    CancelPending = false;
                }
                catch (Exception)
                {
                    Running = false;
                    throw;
                }

            };

            worker.RunWorkerAsync();
        }

        void Calculate()
        {
            // Creates BaseDirectory on disk before any calculation, so even a run that returns
            // early leaves the folder behind.
            PowerEnvelopeResults results = GetNewPowerEnvelopeResults();

            IPowerProfileRow delta_pwr_row = GetDeltaPowerProfileRow();
            IPowerProfileRow base_row = BuildPowerProfileRowFromSegment(BaselineSegment);

            double? base_sweep_src_val = base_row.GetSourceValue(SweepSource);
            // A workload source missing from the baseline, or a baseline without the sweep source,
            // ends the run silently and leaves FinalEnvelopeResults at its previous value.
            if (delta_pwr_row == null || !base_sweep_src_val.HasValue)
                return;

            foreach (var threshold in Thresholds)
            {
                if (CancelPending)
                    throw new UserCancelledException();

                // Skin limits are expanded into one sub-threshold per characterization point, each
                // sharing the parent's temperature and trace type. Only their per-power minimum
                // trace, named after the parent, reaches the results.
                if (threshold.ThresholdName == "BackSkin" || threshold.ThresholdName == "FrontSkin")
                {
                    PowerEnvelopeResults regionalResults = new PowerEnvelopeResults();

                    List<string> threshold_points = null;
                    if (threshold.ThresholdName == "BackSkin")
                        threshold_points = Characterization.BackSkinPointNames;
                    else
                        threshold_points = Characterization.FrontSkinPointNames;

                    // Crunch the numbers for each regional threshold.
                    foreach (var point in threshold_points)
                    {
                        if (CancelPending)
                            throw new UserCancelledException();

                        var subThreshold = new PowerEnvelopeThreshold(point)
                        {
                            ThresholdTemperature = threshold.ThresholdTemperature,
                            TraceType = threshold.TraceType
                        };
                        var retval = CalcTimeToThreshold(subThreshold, delta_pwr_row, base_row, (double)base_sweep_src_val);
                        regionalResults.AddDataSet(retval);
                    }

                    if (CancelPending)
                        throw new UserCancelledException();

                    // The per-point data sets in regionalResults are discarded after this
                    // reduction.
                    PowerEnvelopeDataSet cvx_hull = CalculateConvexHull(regionalResults, threshold.ThresholdName);
                    cvx_hull.TransientType = threshold.TraceType;
                    results.AddDataSet(cvx_hull);
                }
                else
                {
                    // Every other threshold contributes its own time-to trace directly.
                    PowerEnvelopeDataSet res_dataset = CalcTimeToThreshold(
                                threshold, delta_pwr_row, base_row, (double)base_sweep_src_val);
                    results.AddDataSet(res_dataset);
                }

            }

            if (CancelPending)
                throw new UserCancelledException();

            // Spans every data set added so far, including the skin envelopes, so each swept power
            // gets the shortest time-to of any limit.
            var worstCase = CalculateConvexHull(results, "Worst Time To Threshold");

            // The worst-case trace is kept only if at least one power produced a usable time-to.
            if (worstCase != null && worstCase.TimeToResultsType == TimeToResultsType.ResultsExist)
            {
                // Over all limits, so it takes none of the limits' CSV columns.
                worstCase.TransientType = TransientTraceType.Total;
                results.AddDataSet(worstCase);
            }

            FinalEnvelopeResults = results;
        }

        /// <summary>
        /// Result state starts as ResultsBelowThreshold. It becomes AllZeroTimeTo when the baseline
        /// already exceeds the limit, and ResultsExist once any positive time-to is found.
        /// </summary>
        PowerEnvelopeDataSet CalcTimeToThreshold(PowerEnvelopeThreshold threshold, IPowerProfileRow delta_pwr_row, IPowerProfileRow base_row, double base_sweep_src_val)
        {
            PowerEnvelopeDataSet point_data = new PowerEnvelopeDataSet();
            
            point_data.TraceName = threshold.ThresholdName;
            point_data.EnvelopeType = EnvelopeTraceType.TimeToThreshold;
            point_data.TraceData = new List<DataPoint>();
            point_data.TransientType = threshold.TraceType;
            point_data.TimeToResultsType = TimeToResultsType.ResultsBelowThreshold;

            // Absolute steady-state temperature at baseline power. The engine is then asked only
            // for the rise from baseline to the limit.
            double baseline_temperature = CalculationEngine.CalculateSteadyStateTemperatureForTrace(Characterization, threshold.TraceType, threshold.ThresholdName, base_row);

            // If our baseline already exceeds our threshold, then there's no need for us to do any calculations
            if (baseline_temperature > threshold.ThresholdTemperature)
            {
                point_data.TimeToResultsType = TimeToResultsType.AllZeroTimeTo;
                return point_data;
            }
            
            // Powers below this never heat the trace to its limit in steady state, so they have no
            // finite time-to and are skipped.
            double power_sustained = CalcPowerSustained(threshold);
            
            // If power sustained is above our max range, don't procced with any calculations.
            // just store results.
            if (power_sustained >= SweepUpperLimit)
                return point_data;

            // Loop through all sweep steps.
            for (int sweep_step = 0; sweep_step < SweepStepCount; sweep_step++)
            {
                // The delta for the swept source is the swept power minus the baseline value.
                // Example: baseline 2 W and swept power 5 W give a delta of 3 W.
                double sweep_power = SweepStepToPowerLevel(sweep_step);

                // Skip value if it doesn't satisfy power sustained condition
                if (sweep_power < power_sustained)
                    continue;

                // Set workload power
                delta_pwr_row.SetSourceValue(SweepSource, sweep_power - base_sweep_src_val);

                // Asks for the time at which the delta step raises the trace by the remaining
                // headroom. The delta row is shared, so it keeps the last step's value after the
                // loop.
                double t_to = CalculationEngine.CalculateInvStepResponse(Characterization, threshold.TraceType, threshold.ThresholdName, delta_pwr_row, threshold.ThresholdTemperature - baseline_temperature);

                // Only add positive time-to values; negatives are dropped since they are non-intuitive
                if (t_to > 0)
                {
                    point_data.TraceData.Add(new DataPoint(sweep_power, t_to));
                    point_data.TimeToResultsType = TimeToResultsType.ResultsExist;
                }
            }
            
            return point_data;
        }

        /// <summary>
        /// Assumes steady-state temperature is linear in the sweep source. Example: 40 °C at 0 W
        /// and 42 °C at 1 W give a slope of 2, so a 50 °C limit yields (50 - 40) / 2 = 5 W.
        /// </summary>
        double CalcPowerSustained(PowerEnvelopeThreshold threshold)
        {
            double steady_state_temperature_high_end = CalculationEngine.CalculateSteadyStateTemperatureForTrace(Characterization, threshold.TraceType, threshold.ThresholdName, GetSlopePowerProfileRow(1));
            double steady_state_temperature_low_end = CalculationEngine.CalculateSteadyStateTemperatureForTrace(Characterization, threshold.TraceType, threshold.ThresholdName, GetSlopePowerProfileRow(0));

            double steady_state_temperature_slope = steady_state_temperature_high_end - steady_state_temperature_low_end;

            // A zero slope with the limit above the 0 W temperature gives positive infinity, which
            // the caller treats as beyond SweepUpperLimit.
            return ((threshold.ThresholdTemperature - steady_state_temperature_low_end) / steady_state_temperature_slope);
        }

        /// <summary>
        /// Returns null when there are no data sets. The trace is AllZeroTimeTo only when every
        /// input data set is, and ResultsExist once any point is added.
        /// </summary>
        PowerEnvelopeDataSet CalculateConvexHull(PowerEnvelopeResults results, string trace_name)
        {
            if (results.DataSets == null || results.DataSets.Count == 0)
                return null;

            PowerEnvelopeDataSet cvx_hull = new PowerEnvelopeDataSet();

            cvx_hull.TraceName = trace_name;
            cvx_hull.EnvelopeType = EnvelopeTraceType.TimeToThreshold;
            cvx_hull.TraceData = new List<DataPoint>();

            if (results.DataSets.All(x => x.TimeToResultsType == TimeToResultsType.AllZeroTimeTo))
                cvx_hull.TimeToResultsType = TimeToResultsType.AllZeroTimeTo;
            else
                cvx_hull.TimeToResultsType = TimeToResultsType.ResultsBelowThreshold;

            // Establish the minimum power of all points.
            double minimumPower = double.PositiveInfinity;
            // The lowest power seen in any data set sets where the combined trace starts.
            foreach (PowerEnvelopeDataSet dataSet in results.DataSets)
            {
                if (dataSet.TraceData != null && dataSet.TraceData.Count > 0)
                {
                    double minPowerThisDataSet = dataSet.TraceData.Select(x => x.XValue).Min();
                    if (minPowerThisDataSet < minimumPower)
                        minimumPower = minPowerThisDataSet;
                }
            }

            // Example: set A holds (4, 10) and (6, 5) and set B holds (6, 3) and (8, 2); the
            // output is (4, 10), (6, 3) and (8, 2), with no point for sweep powers below 4.
            for (int sweep_step = 0; sweep_step < SweepStepCount; sweep_step++)
            {
                double power = SweepStepToPowerLevel(sweep_step);

                // Don't go after powers that are below the point with the lowest power. 
                // This is to prevent messy graphs since some points will have lower powers than others.
                if (power < minimumPower)
                    continue;

                double minTimeToAmongstPoints = double.PositiveInfinity;

                foreach (PowerEnvelopeDataSet dataSet in results.DataSets)
                {
                    if (dataSet.TraceData != null)
                    {
                        // Powers are matched within a tolerance rather than by equality. Both
                        // sides come from SweepStepToPowerLevel, so they normally agree exactly.
                        DataPoint existingPoint = dataSet.TraceData.FirstOrDefault(x => Math.Abs(x.XValue - power) < ENGINE_POINTS_MIN_PROXIMITY);

                        // Don't use points that exist but are very small since these are considered negative.
                        if (existingPoint != null)
                        {
                            double timeTo = existingPoint.YValue;
                            if (timeTo >= ENGINE_MIN_TIME_TO)
                            {
                                if (timeTo < minTimeToAmongstPoints)
                                    minTimeToAmongstPoints = timeTo;
                            }
                        }
                    }
                }

                // Ignore values that don't exist.
                if (minTimeToAmongstPoints != double.PositiveInfinity)
                {
                    // Powers where no data set has a usable point are left out, so the trace may
                    // have gaps.
                    cvx_hull.TraceData.Add(new DataPoint(power, minTimeToAmongstPoints));
                    cvx_hull.TimeToResultsType = TimeToResultsType.ResultsExist;
                }
            }

            return cvx_hull;
        }

        /// <summary>
        /// Requires BaselineSegment, WorkloadSegment and BaseDirectory to be set. CreateDirectory
        /// does nothing if the folder already exists.
        /// </summary>
        private PowerEnvelopeResults GetNewPowerEnvelopeResults()
        {
            PowerEnvelopeResults results = new PowerEnvelopeResults();

            results.SweepSource = SweepSource;
            results.Characterization = Characterization;
            results.SweepLowerLimit = SweepLowerLimit;
            results.SweepUpperLimit = SweepUpperLimit;
            results.SweepStepCount = SweepStepCount;
            results.SetParameterSegment(WorkloadSegment);
            results.BaselineUseCaseName = BaselineSegment.SelectedUseCaseName;
            results.WorkloadUseCaseName = WorkloadSegment.SelectedUseCaseName;

            System.IO.Directory.CreateDirectory(BaseDirectory);

            results.FolderPath = BaseDirectory;
            results.FileName = ENVELOPE_RESULTS_FILENAME;
            results.csvFileName = ENVELOPE_PLOTTED_RESULTS_FILENAME;

            return results;
        }

        /// <summary>
        /// Stores a sustained-operation temperature at the given power under the threshold's
        /// SustainedTraceName.
        /// </summary>
        void SetSustainedTemperature(PowerEnvelopeResults results, PowerEnvelopeThreshold threshold, double power, double temperture)
        {
            results.SetTraceValue(EnvelopeTraceType.SustainedOperationTemperature, threshold.TraceType, power, temperture, threshold.SustainedTraceName);
        }

        /// <summary>
        /// Workload row with only the sweep source overridden. Ambient temperature is kept, so the
        /// engine returns absolute steady-state temperatures for the slope.
        /// </summary>
        private IPowerProfileRow GetSlopePowerProfileRow(double sweep_src_pwr)
        {
            IPowerProfileRow slopePwRow = BuildPowerProfileRowFromSegment(WorkloadSegment);
            slopePwRow.SetSourceValue(SweepSource, sweep_src_pwr);
            return slopePwRow;
        }

        /// <summary>
        /// Copies each source's selected value into a fresh row at the calculator's ambient
        /// temperature, so later changes to the row leave the segment untouched.
        /// </summary>
        private IPowerProfileRow BuildPowerProfileRowFromSegment(IPowerProfileSegment segment)
        {
            PowerProfileRow row = new PowerProfileRow() { AmbientTemperature = AmbientTemperature };

            foreach (IPowerProfileSource source in segment.PowerProfileSources)
            {
                row.AddSourceValue(source.Name, (double)source.SelectedValue);
            }

            return row;
        }

        /// <summary>
        /// Ambient is zero because this row describes only the change from baseline, whose ambient
        /// is already inside the baseline temperature.
        /// </summary>
        private IPowerProfileRow GetDeltaPowerProfileRow()
        {
            PowerProfileRow delta_pw_row = new PowerProfileRow() { AmbientTemperature = 0 };

            foreach (IPowerProfileSource work_src in WorkloadSegment.PowerProfileSources)
            {
                IPowerProfileSource baseline_src = BaselineSegment.PowerProfileSources.FirstOrDefault(x => x.Name == work_src.Name);

                // Any workload source without a baseline counterpart makes the whole delta row
                // null. Baseline-only sources are ignored.
                if (baseline_src == null)
                    return null;

                double baseline_src_val = (double)baseline_src.SelectedValue;

                delta_pw_row.AddSourceValue(work_src.Name, (double)work_src.SelectedValue - baseline_src_val);
            }

            return delta_pw_row;
        }
        
        double SweepStepToPowerLevel(int sweepStep)
        {
            // Step 0 yields SweepLowerLimit exactly, and each further step adds one
            // SweepPowerIncrement.
            double powerLevel = SweepPowerIncrement * sweepStep + SweepLowerLimit;
            return powerLevel;
        }

        void NotifyCalculatorCancelledComplete()
        {
            if (CancelledComplete != null)
                CancelledComplete();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(String propertyName)
        {
            // The handler is copied first so that an unsubscribe between the null check and the
            // call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
