using Intel.NORLAVEX.Common.Extensions;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.TTC.Interfaces.PowerProfile;
using Intel.NORLAVEX.TTC.Interfaces.Results;
using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement;
using Intel.NORLAVEX.TTC.Models.Results;
using static Intel.NORLAVEX.Common.Extensions.DictionaryExtensions;
using Intel.NORLAVEX.TTC.Enums;

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Intel.NORLAVEX.TTC.Interfaces.Engine;

namespace Intel.NORLAVEX.TTC.Models.ThermalManagement
{
    /// <summary>
    /// Steps a power profile through time, moving each zone between states by its sensor thresholds
    /// and capping source power for the actions of each zone's current state.
    /// </summary>
    public class ThermalPolicyManager : ThermalPolicyManagerBase, IThermalPolicyManager, IThermalTraceValueTarget
    {
        /// <summary>
        /// One entry per zone name holds the actions of that zone's current state; they keep being
        /// applied at every later step until the zone changes state.
        /// </summary>
        private class ActiveThermalManagement
        {
            public string ZoneName { get; set; }
            public string ThermalState { get; set; }
            public List<IThermalAction> Actions { get; set; }
            public string CDeviceName { get; set; }
        }

        /// <summary>
        /// Per-zone polling bookkeeping: the current state, when it was last polled, and which
        /// sensors have exceeded that state's thresholds.
        /// </summary>
        private class ZoneStatus
        {
            private IZoneState _CurrentState;
            public double LastPolledTime;
            public List<string> Violations;

            public IZoneState CurrentState
            {
                get { return _CurrentState; }
                // Violations belong to one state, so they are cleared only when the state really
                // changes; assigning the same state keeps them.
                set
                {
                    if (value != _CurrentState)
                    {
                        _CurrentState = value;
                        Violations = new List<string>();
                    }
                }
            }

            public ZoneStatus()
            {
                Violations = new List<string>();
            }
        }

        private readonly List<ActiveThermalManagement> _activeThermalManagementList = new List<ActiveThermalManagement>();
        private readonly Dictionary<IZone, ZoneStatus> _zoneStatus = new Dictionary<IZone, ZoneStatus>();

        public IPowerProfile Profile { get; set; }
        public ITransientCharacterization Characterization { get; set; }

        /// <summary>
        /// Only the Android policy type is accepted; null clears the policy, any other type throws
        /// after the policy has already been set to null.
        /// </summary>
        IThermalManagementPolicy IThermalPolicyManager.Policy
        {
            get { return Policy; }
            set
            {
                Policy = value as IAndroidThermalPolicy;
                if (value != null && Policy == null)
                {
                    throw new Exception("AndroidThermalPolicyManager should be assigned with AndroidThermalManagementPolicy");
                }
            }
        }
        private IAndroidThermalPolicy _Policy;
        public IAndroidThermalPolicy Policy
        {
            get { return _Policy; }
            // Every zone of a new policy starts in its first state with a last poll time of 0. A
            // zone with no states gets a null state and is never polled.
            set
            {
                _Policy = value;
                if (_Policy != null)
                {
                    _Policy.ZonesList.Apply(zone => _zoneStatus[zone] = new ZoneStatus { CurrentState = zone.ZoneStates.FirstOrDefault(x => true), LastPolledTime = 0 });
                }
            }
        }

        public ThermalPolicyManager()
        {
        }
        #region Iteration facilities

        private IEnumerable<double> Times
        {
            get
            {
                return Profile == null ? null : Profile.Times;
            }
        }
        private List<double> _iteratingTimes;
        private int _iteratingTimeIndex;

        /// <summary>
        /// Must be called before the other iteration members; it copies the profile times so
        /// removing the initial time leaves the profile untouched.
        /// </summary>
        public void ResetTime()
        {
            _iteratingTimes = new List<double>(Times);
            _iteratingTimeIndex = 0;
        }

        /// <summary>
        /// Steps past the first time, so the next index served is that of the second row. With no
        /// times this throws.
        /// </summary>
        public double PopInitialTime()
        {
            var time = _iteratingTimes[0];
            _iteratingTimeIndex++;
            return time;
        }
        public bool HasMoreData()
        {
            return _iteratingTimeIndex < _iteratingTimes.Count;
        }

        public int NextTimeIndex()
        {
            return _iteratingTimeIndex++;
        }
        #endregion

        public void SetTraceValue(TransientTraceType traceType, double time, double temperature, string traceName = null)
        {
        }

        /// <summary>
        /// Reads from an unmodified copy of the profile row, so caps never build up across steps.
        /// Row 0 always passes through unthrottled.
        /// </summary>
        public IPowerProfileRow GetPowerProfileRow(int timeIndex, ICalculatedResults currentResults)
        {
            if (Profile == null)
                throw new ArgumentException("Power Profile not set on Thermal Management Policy.");

            IPowerProfileRow original_row = Profile.GetRow(timeIndex);
            
            IPowerProfileRow row = original_row.Copy();
            if (Policy == null || timeIndex == 0)
                return row;

            
            var thermalEvent = new ThermalEvent { Time = row.Time, Zones = new List<IThermalEventZone>() };
            foreach (var zone in Policy.ZonesList)
            {
                // A zone is polled only once its current state's PollDelay has passed since the
                // last poll. For example, a delay of 5 and a last poll at 10 means polling resumes
                // at time 15 or later.
                if (NeedToPoll(zone, row.Time))
                {
                    _zoneStatus[zone].LastPolledTime = row.Time;
                    var sensorValues = PollSensorValues(currentResults, zone);
                    var previousState = _zoneStatus[zone].CurrentState;
                    var currentState = GetCurrentHighestZoneState(zone, previousState, sensorValues);

                    if (currentState != previousState)
                    {
                        // Leaving a null state is not recorded as an event; the zone's actions are
                        // still updated.
                        if (previousState != null)
                        {
                            thermalEvent.Zones.Add(new ThermalEventZone
                            {
                                Name = zone.ZoneName,
                                FromState = previousState.Name,
                                ToState = currentState.Name,
                                SensorValues = sensorValues
                            });
                        }

                        var activeThermalManagement = new ActiveThermalManagement
                        {
                            ZoneName = zone.ZoneName,
                            ThermalState = currentState.Name,
                            Actions = FindThermalActions(zone, currentState)
                        };
                        // Replacing by zone name keeps at most one active entry per zone.
                        var oldActiveThermalManagement = _activeThermalManagementList.FirstOrDefault(existing
                            => existing.ZoneName == zone.ZoneName);
                        if (oldActiveThermalManagement != null)
                        {
                            _activeThermalManagementList.Remove(oldActiveThermalManagement);
                        }
                        _activeThermalManagementList.Add(activeThermalManagement);

                        _zoneStatus[zone].CurrentState = currentState;
                    }

                    // Violations are collected against the state after any change, so a new state
                    // starts from its own list; Union avoids duplicate sensor names.
                    var violations = GetViolations(zone, currentState, sensorValues);
                    if (violations != null && violations.Count > 0)
                    {
                        _zoneStatus[zone].Violations = _zoneStatus[zone].Violations.Union (violations).ToList ();
                    }
                }
            }
            if (thermalEvent.Zones.Count > 0)
            {
                currentResults.AddThermalEvent(thermalEvent);
            }

            // Caps are checked against the original value, and a later action with a higher
            // MaxPower can overwrite a lower cap set earlier in the same step.
            _activeThermalManagementList.Apply(activeThermalManagement =>
                {
                    activeThermalManagement.Actions.Apply(action =>
                    {
                        var effectedSources = action.GetEffectedSources();
                        effectedSources.Apply(effectedSource =>
                        {
                            var source = Characterization.GetSource(effectedSource.Source);
                            var sourceValue = GetSourceValue(source, original_row);
                            if (sourceValue > effectedSource.MaxPower)
                            {
                                SetSourceValue(source, row, effectedSource.MaxPower);
                            }
                        });
                    });
                }
            );
            return row;
        }

        /// <summary>
        /// Device states that name an unknown device or an unknown throttle state add no action.
        /// </summary>
        private List<IThermalAction> FindThermalActions(IZone zone, IZoneState zoneState)
        {
            var list = new List<IThermalAction>();
            foreach (var dstate in zoneState.DevicesStates)
            {
                var throttleDevice = Policy.ThrottleDevices.FirstOrDefault(x => x.CDeviceName == dstate.Device);
                if (throttleDevice != null)
                {
                    var throttleState = throttleDevice.ThrottleStates.FirstOrDefault(x => x.ThrottleStateName == dstate.State);
                    if (throttleState != null && throttleState.Action != null)
                    {
                        list.Add(throttleState.Action);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Throws if a zone lists the same sensor name twice, since Dictionary.Add rejects
        /// duplicate keys.
        /// </summary>
        private static Dictionary<string, double> PollSensorValues(ICalculatedResults currentResults, IZone zone)
        {
            var sensorValues = new Dictionary<string, double>();
            zone.SensorsNames.Apply(sensor =>
            {
                var value = currentResults.GetSensorValue(sensor);
                sensorValues.Add(sensor, value);
            });
            return sensorValues;
        }

        private bool NeedToPoll(IZone zone, double time)
        {
            var currentState = _zoneStatus[zone].CurrentState;
            return currentState != null && (time >= (currentState.PollDelay + _zoneStatus[zone].LastPolledTime));
        }

        /// <summary>
        /// States are treated as ordered from lowest to highest, so the scan goes from the top
        /// down. With AND logic every sensor must exceed its threshold; otherwise one sensor is
        /// enough. If none match, the first state is chosen.
        /// </summary>
        private IZoneState GetCurrentHighestZoneState(IZone zone, IZoneState previousState, Dictionary<string, double> sensorValues)
        {
            if (!zone.ZoneStates.Any())
            {
                return null;
            }

            IZoneState resultState = null;
            foreach (var state in Enumerable.Reverse(zone.ZoneStates))
            {
                var violations = GetViolations(zone, state, sensorValues);
                if (violations.Count > 0)
                {
                    if(zone.SensorLogic != (int)SensorLogic.All || violations.Count == zone.SensorsNames.Count)
                    {
                        resultState = state;
                        break;
                    }
                }
            }
            
            if (resultState == null)
            {
                resultState = zone.ZoneStates.First();
            }
            var previousIndex = zone.ZoneStates.IndexOf(previousState);
            var currentIndex = zone.ZoneStates.IndexOf(resultState);
            
            // Stepping down is held back until every sensor that violated the current state has
            // fallen below its threshold minus DebounceInterval. For example, a threshold of 60
            // and an interval of 2 needs each value at 58 or lower.
            if (currentIndex < previousIndex
                && !AreSensorsBelowDebounce(zone, _zoneStatus[zone].CurrentState, _zoneStatus[zone].Violations, sensorValues)) 
            {
                return previousState;
            }
            return resultState;

        }

        /// <summary>
        /// Thresholds are matched to sensors by position, so SensorsThresholds needs at least as
        /// many entries as SensorsNames. A sensor with no reading counts as negative infinity and
        /// never violates.
        /// </summary>
        private List<string> GetViolations(IZone zone, IZoneState state, Dictionary<string, double> sensorValues)
        {
            var violations = new List<string>();

            var names = zone.SensorsNames;
            for (var i = 0; i < names.Count(); i++)
            {
                var sensor = names[i];
                var threshold = state.SensorsThresholds[i].Threshold;
                var value = sensorValues.TryGetValueDef(sensor, double.NegativeInfinity);
                if (value > threshold)
                {
                    violations.Add(sensor);
                }
            }

            return violations;
        }

        /// <summary>
        /// Uses the sensor's threshold in the given state; First throws if that state has no
        /// threshold for a sensor that was recorded as a violation.
        /// </summary>
        private bool AreSensorsBelowDebounce(IZone zone, IZoneState state, List<string> violations, Dictionary<string, double> sensorValues)
        {
            var debounceInterval = zone.DebounceInterval;

            foreach (var sensor in violations)
            {
                var threshold = state.SensorsThresholds.First(x => x.Sensor == sensor).Threshold;
                var value = sensorValues.TryGetValueDef(sensor, double.NegativeInfinity);
                if (value > (threshold - debounceInterval))
                    return false;
            }
            return true;
        }
    }
}
