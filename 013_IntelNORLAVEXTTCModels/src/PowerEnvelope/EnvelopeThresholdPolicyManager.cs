using Intel.NORLAVEX.Common.Extensions;
using Intel.NORLAVEX.TTC.Enums;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.TTC.Interfaces.Engine;
using Intel.NORLAVEX.TTC.Interfaces.PowerProfile;
using Intel.NORLAVEX.TTC.Interfaces.Results;
using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Intel.NORLAVEX.TTC.Models.PowerEnvelope
{
    /// <summary>
    /// Keeps track of how long a run has happened since the profile was plugged in and its time reset.
    /// During a sweep when we are plugging a profile into it over and over again we need to reset our 
    /// time on a new plug in.
    /// </summary>
    public class EnvelopeThresholdPolicyManager : IThermalPolicyManager, IThermalTraceValueTarget
    {
        /// <summary>
        /// Cap on the iteration index after which HasMoreData stops, at one step per index.
        /// </summary>
        private const int MAX_THRESHOLD_WAIT = 3600;
        private const string TIME_TO_THRESHOLD_PREFIX = "Time to ";

        /// <summary>
        /// The thermal controller has to have a profile to read the maximum time to run for
        /// </summary>
        public IThermalManagementPolicy Policy { get; set; }
        public IPowerProfile Profile { get; set; }
        public ITransientCharacterization Characterization { get; set; }

        /// <summary>
        /// This time is cached internally so we can determine how long to run a profile after all thresholds have been passed.
        /// After thresholds are passed we stop iterating through nodes in the profile and just gives times when extended to match our
        /// maxTimeToRun.
        /// </summary>
        private List<double> _iteratingTimes;
        /// <summary>
        /// This allows us to keep track of the times that are read from the profiles and stored locally in _iteratingTimes. When plugging the
        /// profile into the thermal model, thereafter we only serve data as if we are using this list.
        /// </summary>
        private int _iteratingTimeIndex;
        /// <summary>
        /// This is used to extend profiles or truncate profiles as necessary to meet the desired time to run the calculation.
        /// </summary>
        private IPowerProfileRow _finalRow;
        /// <summary>
        /// Keep track of this value in particular in order to eliminate Time method calls on Profile
        /// </summary>
        private int _lastTimeIndexInProfile;
        /// <summary>
        /// Keep a dictionary of time to last queried temperature for a thermal zone
        /// </summary>
        private readonly Dictionary<string, double> _zoneLastPolledTimes = new Dictionary<string, double>();
        /// <summary>
        /// Keep a dictionary of the state of the zone from last time it was polled. This is necessary because AcpiTz
        /// will re-descend if we poll it faster than the rate at which it is cooled down
        /// </summary>
        private readonly Dictionary<string, string> _zonePreviousStates = new Dictionary<string, string>();
        /// <summary>
        /// The power level of the consumer we're sweeping on. 
        /// 
        /// This is the LimitedTrace in our generic threshold definition, where we compare it against
        /// the threshold's temperature to determine if a threshold has been passed.
        /// </summary>
        private readonly double _sweepPowerLevel;
        /// <summary>
        /// envelope results is a record of trace values that should display in the library
        /// </summary>
        private readonly PowerEnvelopeResults _envelopeResults;
        /// <summary>
        /// a set of thresholds we still need to cross
        /// </summary>
        private readonly List<PowerEnvelopeThreshold> _pendingThresholds;
        /// <summary>
        /// a list of thresholds we've already crossed
        /// </summary>
        private readonly List<PowerEnvelopeThreshold> _passedThresholds;
        /// <summary>
        /// Once we've crossed a threshold, we don't need to re-record steady state temp as a trace unless we cross
        /// a new threshold. 
        /// </summary>
        private bool _havePassedAnyThreshold;
        /// <summary>
        /// Record the temperatures of the internal traces during the designated iteration before we pass a spec. 
        /// So, what is done is record temps in CurrentInternalTemps and then swap the dictionaries before we pass a  
        /// spec and log the temperature. We should not record a trace if we've already passed all relevant thresholds.
        /// </summary>
        private readonly Dictionary<PowerEnvelopeThreshold, Dictionary<string, double>> _previousInternalTemps;
        /// <summary>
        /// Record the current temperatures of internal traces during the current iteration.
        /// </summary>
        private readonly Dictionary<PowerEnvelopeThreshold, Dictionary<string, double>> _currentInternalTemps;
        /// <summary>
        /// Store the temperatures of the internal traces during the pass of the first threshold.
        /// </summary>
        private readonly Dictionary<string, double> _internalTempsAtFirstThreshold;
        /// <summary>
        /// Stores the operation zone for a given point
        /// </summary>
        public PowerEnvelopeOperationZone OperationZone;

        /// <summary>
        /// Construct the load line policy manager for a certain thermal model
        /// </summary>
        /// <param name="profile">The profile that will be plugged in</param>
        public EnvelopeThresholdPolicyManager(IPowerProfile profile, double sweepPowerLevel, PowerEnvelopeResults envelopeResults)
        {
            Profile = profile;
            _sweepPowerLevel = sweepPowerLevel;
            _envelopeResults = envelopeResults;
            _pendingThresholds = new List<PowerEnvelopeThreshold>();
            _passedThresholds = new List<PowerEnvelopeThreshold>();
            _havePassedAnyThreshold = false;
            _previousInternalTemps = new Dictionary<PowerEnvelopeThreshold, Dictionary<string, double>>();
            _currentInternalTemps = new Dictionary<PowerEnvelopeThreshold, Dictionary<string, double>>();
            _internalTempsAtFirstThreshold = new Dictionary<string, double>();
            OperationZone = PowerEnvelopeOperationZone.Sustained;
            // Requires Profile to be set here, since ResetTime reads its times and final row.
            ResetTime();
        }

        /// <summary>
        /// Return a reference to the profile time values
        /// </summary>
        private IEnumerable<double> Times
        {
            get
            {
                if (Profile == null) return null;
                return Profile.Times;
            }
        }

        /// <summary>
        /// The profile is being plugged in again. Reset the time indexing.
        /// </summary>
        public void ResetTime()
        {
            // Times is re-enumerated each call; a copy keeps iteration stable for this run.
            _iteratingTimes = Times == null ? new List<double>() : new List<double>(Times);
            _iteratingTimeIndex = 0;

            if (Times == null)
            {
                _finalRow = null;
                _lastTimeIndexInProfile = 0;
                return;
            }
            
            /* Create the final row copy preemptively to ensure constancy across
             * multiple powerviews and multiple executions of powerview 
             */
            _lastTimeIndexInProfile = Times.Count() - 1;
            // Copied so later advances of Time on returned rows never change the profile's own
            // last row.
            _finalRow = Profile.GetRow(_lastTimeIndexInProfile).Copy();
        }
        
        /// <summary>
        /// Return the initial time datapoint.
        /// </summary>
        public double PopInitialTime()
        {
            // Throws if the profile had no times, since the list is then empty.
            double initialTime = _iteratingTimes[0];
            _iteratingTimeIndex++;
            return initialTime;
        }

        /// <summary>
        /// As long as the time index is under our maximum number of seconds where we want to 
        /// keep iterating after crossing a threshold (if the threshold is hard to reach we don't want to
        /// let the loop go forever), return true to indicate we want to keep iterating. 
        /// </summary>
        public bool HasMoreData()
        {
            // Thresholds that only track steady-state temperature never keep the loop running on
            // their own.
            return _pendingThresholds.Any(t => !t.TrackSteadyStateTempOnly) &&
                   !(_iteratingTimeIndex >MAX_THRESHOLD_WAIT);
        }

        /// <summary>
        /// Internally move to the next time index.
        /// </summary>
        /// <returns>The integer indicating the time index in time indexed data</returns>
        public int NextTimeIndex()
        {
            // Steady state must be recorded before rolling, because rolling replaces the previous
            // temperatures being reported.
            RecordSteadyStateTraces();
            RollThresholdTemps();
            // Returns the index before incrementing, so the first call after PopInitialTime yields 1.
            return _iteratingTimeIndex++;
        }

        /// <summary>
        /// Add a threshold to track when iterating power and record when it is passed. In order to know which temp to 
        /// use as internal temp, we log the thermals during the first iteration past a threshold.
        /// </summary>
        /// <param name="threshold"></param>
        public void AddThreshold(PowerEnvelopeThreshold threshold)
        {
            _pendingThresholds.Add(threshold);

            /* Steady state doesn't need this bookkeeping so exclude it */
            if (threshold.TraceType != TransientTraceType.PeakPower && 
                threshold.TraceType != TransientTraceType.TimeToTPeak)
            {
                var traceTempsPrev = new Dictionary<string, double>();
                var traceTempsCurrent = new Dictionary<string, double>();

                threshold.ThresholdTraces.Apply(trace =>
                {
                    traceTempsPrev[trace] = 0.0;
                    traceTempsCurrent[trace] = 0.0;
                });

                _previousInternalTemps[threshold] = traceTempsPrev;
                _currentInternalTemps[threshold] = traceTempsCurrent;
            }
        }

        /// <summary>
        /// Record steady state traces for all thresholds passed. This happens 
        /// after we've passed at least one threshold and hit the next iteration. 
        /// Check to determine the operation zone based on the thresholds that were
        /// passed.
        /// </summary>
        protected void RecordSteadyStateTraces()
        {
            // Runs only once: on the first step after any threshold has been passed.
            if (!_havePassedAnyThreshold && _passedThresholds.Any())
            {
                /* Determine in which zone the steady state operation occurs */
                if (_passedThresholds.Any(t => t.TraceType == TransientTraceType.TimeToTPeak || 
                                               t.TraceType == TransientTraceType.PeakPower))
                {
                    OperationZone = PowerEnvelopeOperationZone.SocLimited;
                }
                else
                {
                    OperationZone = PowerEnvelopeOperationZone.SkinLimited;
                }


                foreach (var kvp in _previousInternalTemps)
                {
                    _envelopeResults.SetTraceValue(
                        EnvelopeTraceType.ThresholdOperationTemperature, 
                        kvp.Key.TraceType,
                        _sweepPowerLevel,
                        kvp.Value.Values.Max(),
                        kvp.Key.LimitedTraceName);

                    /* If the trace type is a steady state trace, don't iterate any more.
                     * This is a corner case, only seen with uncertainty.
                     */
                    if (kvp.Key.TrackSteadyStateTempOnly)
                    {
                        _passedThresholds.Add(kvp.Key);
                        _pendingThresholds.Remove(kvp.Key);
                    }
                }

                _havePassedAnyThreshold = true;
            }
        }

        /// <summary>
        /// Roll the threshold temps in _current to _prev and reset _current
        /// </summary>
        protected void RollThresholdTemps()
        {
            // Copied to a list because the loop reassigns dictionary entries while walking the
            // keys.
            var activeThresholds = _previousInternalTemps.Keys.ToList();
            foreach (var t in activeThresholds)
            {
                var prev = _previousInternalTemps[t];
                var current = _currentInternalTemps[t];

                if (prev == null || current == null) 
                    throw new InvalidDataException("Missing one or more thresholds in temperature cache");

                var traces = prev.Keys.ToList();
                /* Reset to 0.0 */
                foreach (var trace in traces)
                {
                    // The old previous dictionary is zeroed and reused as the new current one, so
                    // traces not reported this step read 0.0.
                    prev[trace] = 0.0;
                }

                _previousInternalTemps[t] = current;
                _currentInternalTemps[t] = prev;
            }
        }

        /// <summary>
        /// Update trace value and if it crosses any thresholds record relevant values in the result object.
        /// </summary>
        public void SetTraceValue(TransientTraceType traceType, double time, double temperature, string traceName = null)
        {
            /* This function is a mix of "check if crossed threshold => take correlated action" 
             * and "if threshold waiting to be crossed => record temp". 
             */

            if (traceName != null)
            {
                /* Get thresholds that we pass but didn't previously */
                var passed = _pendingThresholds.Where(t => t.TraceType == traceType &&
                                                           t.ThresholdTemperature <= temperature &&
                                                           t.ThresholdTraces.Contains(traceName)).ToList();

                if (passed.Any())
                {
                    _passedThresholds.AddRange(passed);
                    foreach (var t in passed)
                    {
                        _envelopeResults.SetTraceValue(EnvelopeTraceType.TimeToThreshold,
                                                             t.TraceType,
                                                             _sweepPowerLevel,
                                                             time,
                                                             TIME_TO_THRESHOLD_PREFIX + t.ThresholdName);
                        // Removed so each threshold records its time to threshold only once.
                        _pendingThresholds.Remove(t);
                    }
                }

                // Every threshold that watches this trace records the temperature, whether or not
                // it has been passed.
                _currentInternalTemps.Apply(kvp =>
                {
                    if (kvp.Value.ContainsKey(traceName))
                    {
                        kvp.Value[traceName] = temperature;
                    }
                });
            }
        }

        /// <summary>
        /// Receives the row of data for a power profile.
        /// 
        /// If the time index that is being served falls within the scope of the power profile passed in
        /// then just return an individual row of power for the current running time.
        /// 
        /// If the time index falls outside the bounds of how long the power profile was, then calculate a final row of the power profile and duplicate it
        /// as many times as necessary to keep the profile flat once hit.
        /// </summary>
        /// <param name="timeIndex">The time index currently being asked for</param>
        /// <param name="currentResults">not used.</param>
        /// <returns>a single row of the power profile that is being run through the machine</returns>
        public IPowerProfileRow GetPowerProfileRow(int timeIndex, ICalculatedResults currentResults)
        {
            if (Profile == null) throw new ArgumentException("Power profile not set on threshold management policy.");

            IPowerProfileRow row;

            /* If past originally provided index(full power profile length), return final row advanced by difference 
             * between index and original length
             */
            if (timeIndex > _lastTimeIndexInProfile)
            {
                row = _finalRow.Copy();
                row.Time += (timeIndex - _lastTimeIndexInProfile);
            }
            else
            {
                row = Profile.GetRow(timeIndex).Copy(); 
            }

            return row;
        }
    }
}
