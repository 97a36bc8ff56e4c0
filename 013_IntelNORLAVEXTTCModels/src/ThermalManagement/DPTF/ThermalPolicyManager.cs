/*
 * Applies a thermal policy to a power profile, one row at a time. PopInitialTime moves the index
 * to 1, after which NextTimeIndex yields 1, 2 and so on while HasMoreData holds; each index goes
 * to GetPowerProfileRow together with the latest results. That method polls each relationship's
 * sensor, steps its devices down through Throttle or up through DeThrottle, and records one
 * ThermalEvent for the zones that changed. It then returns a copy of the row with source powers
 * capped by the current device states. Per-zone state lives in _ZoneState and is rebuilt whenever
 * Policy is assigned or time is reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Intel.NORLAVEX.TTC.Enums;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.TTC.Interfaces.PowerProfile;
using Intel.NORLAVEX.TTC.Interfaces.Results;
using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement;
using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement.DPTF;
using Intel.NORLAVEX.TTC.Models.Results;


namespace Intel.NORLAVEX.TTC.Models.ThermalManagement.DPTF
{
    public class ThermalPolicyManager : ThermalPolicyManagerBase, IDPTFThermalPolicyManager
    {
        /// <summary>
        /// Holds polling state for one relationship: when the sensor was last read, whether
        /// throttling is in effect, and one DeviceState per distinct device name.
        /// </summary>
        class ZoneState
        {
            public double LastPollTime = 0.0;
            public bool IsActive = false;

            public Dictionary<string, DeviceState> AppliedDeviceStates = new Dictionary<string, DeviceState>();
        }

        /// <summary>
        /// CurrentState runs from 0, the tightest cap, up to MaxStates, which leaves the device's
        /// sources uncapped.
        /// </summary>
        class DeviceState
        {
            public IDevice Device;
            public int    CurrentState;
            public int    MaxStates;
        }

        IDPTFThermalPolicy _Policy;
        int                _CurrentTimeIndex = 0;

        /// <summary>
        /// Keyed by the policy's relationship objects and read by direct indexing in
        /// GetPowerProfileRow, so ResetZoneStates must rebuild it whenever Policy changes.
        /// </summary>
        Dictionary<IThermalRelationship, ZoneState> _ZoneState    = new Dictionary<IThermalRelationship, ZoneState>();
        Dictionary<string, double>                  _SourceLimits = new Dictionary<string, double>();

        #region Interface Implementation of IThermalPolicyManager

        IThermalManagementPolicy IThermalPolicyManager.Policy
        {
            get { return this.Policy; }
            set
            {
                // A non-null value that is not an IDPTFThermalPolicy is rejected with an
                // exception.
                this.Policy = value as IDPTFThermalPolicy;
                if ((value != null) && (this.Policy == null))
                {
                    throw new Exception("DPTFThermalPolicyManager should be assigned with IDPTFThermalPolicy");
                }
            }
        }

        #endregion
        #region Interface Implementation of IDPTFThermalPolicyManager

        public IDPTFThermalPolicy Policy
        {
            get { return _Policy; }
            set 
            {
                _Policy = value;

                // Any assignment, including re-assigning the same policy, discards all throttling
                // progress.
                ResetZoneStates();
            }
        }
        #endregion
        #region Interface Implementation of IThermalPolicyManager

        public IPowerProfile          Profile { get; set; }
        public ITransientCharacterization Characterization { get; set; }

        #endregion
        #region Interface Implementation of IThermalTraceValueTarget 
        public void SetTraceValue(TransientTraceType traceType, double time, double temperature, string traceName = null)
        {

        }
        #endregion

        public ThermalPolicyManager()
        {
        }

        public void ResetTime()
        {
            _CurrentTimeIndex = 0;
            ResetZoneStates();
        }

        /// <summary>
        /// A device named in several priority groups shares one DeviceState because of Distinct. A
        /// name with no matching Policy device gets no entry, which makes Throttle and DeThrottle
        /// throw KeyNotFoundException when they reach it. Each device starts unthrottled, with
        /// CurrentState = MaxStates = NumberOfSteps.
        /// </summary>
        public void ResetZoneStates()
        {
            _ZoneState.Clear();
            if (Policy != null)
            {
                foreach (var zone in Policy.ThermalRelationships)
                {
                    var new_state = new ZoneState();
                    foreach (var dev_name in zone.DevicesByPriority.SelectMany(x => x.Devices).Distinct())
                    {
                        var dev = Policy.Devices.FirstOrDefault(x => x.Name == dev_name);
                        if (dev != null)
                        {
                            new_state.AppliedDeviceStates[dev.Name] = new DeviceState() { Device = dev, CurrentState = (int)dev.NumberOfSteps, MaxStates = (int)dev.NumberOfSteps};
                        }
                    }

                    _ZoneState[zone] = new_state;
                }
            }
        }

        /// <summary>
        /// Needs a Profile with at least one time, because First throws on an empty sequence.
        /// Advancing the index to 1 means row 0 is never returned by NextTimeIndex.
        /// </summary>
        public double PopInitialTime()
        {
            var time = Profile.Times.First();
            _CurrentTimeIndex++;
            return time;
        }

        public bool HasMoreData()
        {
            return _CurrentTimeIndex < Profile.RowsCount;
        }

        public int NextTimeIndex()
        {
            // Post-increment: the current index is returned and the counter then advances.
            return _CurrentTimeIndex++;
        }

        public IPowerProfileRow GetPowerProfileRow(int timeIndex, ICalculatedResults currentResults)
        {
            IPowerProfileRow row = Profile.GetRow(timeIndex);
            // The work is done on a copy, so the stored profile keeps its original values; row 0
            // and a null Policy return the copy unchanged.
            IPowerProfileRow new_row = row.Copy();

            if ((Policy == null) || (timeIndex == 0))
            {
                return new_row;
            }

            ThermalEvent evt = null;

            foreach (var zone in Policy.ThermalRelationships)
            {
                var state = _ZoneState[zone];
                // An inactive zone is polled on every row. An active zone is polled only once the
                // row time reaches LastPollTime + SamplePeriod, with 1e-10 absorbing
                // floating-point error; for example, with a last poll at 1.0 and a period of 0.5,
                // a row at 1.2 is skipped and a row at 1.5 polls.
                if (!state.IsActive || !(new_row.Time < state.LastPollTime + zone.Sensor.SamplePeriod - 1e-10))
                {
                    // call this function at least once per sampling period to make
                    // sure throttling/dethrottling is not skipped
                    state.LastPollTime = new_row.Time;

                    double temperature = currentResults.GetSensorValue(zone.Sensor.Name);
                    bool   changed     = false;
                    // A reading at or above the threshold tightens one more step. Below the
                    // threshold only an active zone relaxes, so an inactive zone below threshold
                    // changes nothing.
                    if (temperature >= zone.Sensor.Threshold)
                    {
                        changed = Throttle(zone, state);
                    }
                    else if (state.IsActive)
                    {
                        changed = DeThrottle(zone, state);
                    }

                    if (changed)
                    {
                        // Every zone that changed on this row is collected into a single
                        // ThermalEvent stamped with the row time.
                        if (evt == null)
                        {
                            evt = new ThermalEvent() { Time = new_row.Time, Zones = new List<Interfaces.Results.IThermalEventZone>() };
                        }
                        evt.Zones.Add(new ThermalEventZone() { Name = zone.Sensor.Name, FromState = "NA", ToState = "NA", SensorValues = new Dictionary<string, double>() { { zone.Sensor.Name, temperature } } });
                    }
                }
            }

            if (evt != null)
            {
                currentResults.AddThermalEvent(evt);
            }

            // apply a state for the device
            foreach (var kvp in _ZoneState)
            {
                var zs = kvp.Value;
                if (zs.IsActive)
                {
                    foreach (DeviceState d in zs.AppliedDeviceStates.Values)
                    {
                        // A device at MaxStates is uncapped and skipped.
                        if (d.CurrentState < d.MaxStates)
                        {
                            foreach (var ds in d.Device.Sources)
                            {
                                var source = Characterization.GetSource(ds.Name);
                                // The current value is read from the unmodified row, not from
                                // new_row.
                                var cur_value = this.GetSourceValue(source, row);
                                // Maps the state linearly onto the source's power range: MinPower
                                // 2, MaxPower 10, MaxStates 4 and CurrentState 1 give 1*8/4+2 = 4,
                                // and state 0 gives MinPower.
                                var limit = ((double)d.CurrentState * (ds.MaxPower - ds.MinPower) / (double)d.MaxStates) + ds.MinPower;

                                // Power is only lowered; a limit above the demanded value leaves
                                // the row value unchanged.
                                if (limit < cur_value)
                                {
                                    this.SetSourceValue(source, new_row, limit);
                                }
                            }
                        }
                    }
                }

            }


            return new_row;
        }

        // this function returns true if a state is lowered down, which will be mapped to a thermal event
        // we don't want to map a event if CPU moves from P state to S state intentionally
        bool Throttle(IThermalRelationship zone, ZoneState state)
        {
            state.IsActive = true;
            // The group with the highest Priority value is throttled first. Every device in that
            // group with a state above 0 drops one step, and the loop stops at the first group
            // where something changed. IsActive is set even when nothing could be lowered, and in
            // that case false is returned.
            foreach (var dev_group in zone.DevicesByPriority.OrderByDescending(x => x.Priority))
            {
                // move the device to lower state till any of them changes

                bool throttled = false;

                foreach (string dev_name in dev_group.Devices)
                {
                    DeviceState dev_state = state.AppliedDeviceStates[dev_name];
                    if (dev_state.CurrentState > 0)
                    {
                        dev_state.CurrentState--;
                        throttled = true;
                    }
                }

                if (throttled)
                {
                    return true;
                }
            }

            return false;
        }

        // this function returns true if a state is raised up, which will be mapped to a thermal event
        // we don't want to map a event if CPU moves from S state to P state intentionally
        bool DeThrottle(IThermalRelationship zone, ZoneState state)
        {
            if (!state.IsActive)
            {
                return false;
            }

            var changed = false;
            // Relaxes in the reverse order, lowest Priority value first. For example, with A at
            // priority 2 and B at priority 1, throttling lowers A to 0 before touching B, and
            // dethrottling raises B back to max before A.
            foreach (var dev_group in zone.DevicesByPriority.OrderBy(x => x.Priority))
            {
                foreach (string dev_name in dev_group.Devices)
                {
                    DeviceState dev_state = state.AppliedDeviceStates[dev_name];
                    if (dev_state.CurrentState < dev_state.MaxStates)
                    {
                        dev_state.CurrentState++;
                        changed = true;
                    }
                }
                if (changed)
                {
                    break;
                }
            }

            // The zone stays active, and its caps keep being applied, until every device is back
            // at MaxStates.
            state.IsActive = state.AppliedDeviceStates.Values.Any(x => x.CurrentState < x.MaxStates);

            return changed;
        }
    }
}
