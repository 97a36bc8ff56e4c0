/*
 * Runs a 120 s profile with CPU at a constant 10 W through the V3 engine, once under an Android
 * policy and once under a DPTF policy. Both policies watch S1 against 35 °C. The test checks that
 * CPU power stays at 10 W up to 55 s and is capped in the 56 s row. It also checks that the first
 * thermal event lands at 56 s with S1 above the threshold.
 */
using System;
using System.Linq;
using Intel.NORLAVEX.TTC.Engines;
using Intel.NORLAVEX.TTC.Enums;
using Intel.NORLAVEX.TTC.Interfaces.Results;
using Xunit;

namespace NORLAVEX.Tests.TTC
{
    /// <summary>
    /// 10 W on CPU heats S1 as 25 + 15(1 - e^(-t/50)), which first exceeds 35 °C at t = 55 s; the
    /// policy reads that value when it serves the row at 56 s.
    /// </summary>
    public class ThrottlingTests
    {
        /// <summary>
        /// Zone Skin has a Normal state with a threshold of 0 and a Hot state with a threshold of
        /// 35 that puts CPU_DEV into Capped. Capped allows CPU at most 4 W, hence the expected 4.0
        /// and the "Hot" target state.
        /// </summary>
        private const string AndroidPolicy =
            "<ThermalManagementPolicy Type=\"Android\">" +
            "<ThrottleDevices><ThrottleDevice><CDeviceName>CPU_DEV</CDeviceName><CDeviceID>1</CDeviceID><CDeviceClassPath /><CDeviceThrottlePath />" +
            "<ThrottleStates><ThrottleState><ThrottleStateName>Capped</ThrottleStateName><AffectedSources><AffectedSource><Source>CPU</Source><MaxPower>4</MaxPower></AffectedSource></AffectedSources></ThrottleState></ThrottleStates>" +
            "</ThrottleDevice></ThrottleDevices><Sensors />" +
            "<Zones><Zone><ZoneID>1</ZoneID><ZoneName>Skin</ZoneName><SupportsUEvent>0</SupportsUEvent><SensorLogic>0</SensorLogic><DebounceInterval>2</DebounceInterval><CriticalShutdown>0</CriticalShutdown><ZoneStates>" +
            "<ZoneState><Name>Normal</Name><PollDelay>1</PollDelay><DevicesStates /><SensorsThresholds><SensorThreshold><Sensor>S1</Sensor><Threshold>0</Threshold></SensorThreshold></SensorsThresholds></ZoneState>" +
            "<ZoneState><Name>Hot</Name><PollDelay>1</PollDelay><DevicesStates><DeviceState><Device>CPU_DEV</Device><State>Capped</State></DeviceState></DevicesStates><SensorsThresholds><SensorThreshold><Sensor>S1</Sensor><Threshold>35</Threshold></SensorThreshold></SensorsThresholds></ZoneState>" +
            "</ZoneStates></Zone></Zones></ThermalManagementPolicy>";

        /// <summary>
        /// One device spans CPU from 10 W down to 2 W in two steps and is tied to S1 at 35 °C. The
        /// expected 6 W lies one of two equal 4 W steps below 10 W. This policy has no named zone
        /// states, so the event reports "NA".
        /// </summary>
        private const string DPTFPolicy =
            "<ThermalManagementPolicy Type=\"DPTF\">" +
            "<Devices><Device><Name>CPU_DEV</Name><NumberOfSteps>2</NumberOfSteps><Sources><Source><Name>CPU</Name><MaxPower>10</MaxPower><MinPower>2</MinPower></Source></Sources></Device></Devices>" +
            "<ThermalRelationships><ThermalRelationship><DevicesByPriority><PriorityDevicesPair><Priority>1</Priority><Devices><string>CPU_DEV</string></Devices></PriorityDevicesPair></DevicesByPriority>" +
            "<Sensor><Name>S1</Name><Threshold>35</Threshold><SamplePeriod>1</SamplePeriod></Sensor></ThermalRelationship></ThermalRelationships>" +
            "</ThermalManagementPolicy>";

        /// <summary>
        /// Each InlineData row runs the whole test with its own policy, expected capped power and
        /// target state.
        /// </summary>
        [Theory]
        [InlineData(AndroidPolicy, 4.0, "Hot")]
        [InlineData(DPTFPolicy, 6.0, "NA")]
        public void PolicyCapsSourcePowerOnceTheSensorPassesItsThreshold(string policyXml, double cappedPower, string toState)
        {
            var dir = TtcData.NewFolder();
            var characterization = TtcData.Characterization(dir, new[] { "CPU" });
            // A 1 s step from 0 to 120 gives 121 rows.
            var profile = TtcData.Profile(dir, 1, 120, Tuple.Create("CPU", 10.0));
            var manager = TtcData.Manager(characterization, profile, TtcData.Policy(dir, policyXml));

            var results = new ThermalResistanceEngineV3().Calculate(characterization, manager);

            var power = results.GetTraceSeries(TransientTraceType.Sources, "CPU");
            // From 25 + 15(1 - e^(-t/50)), S1 is about 34.91 °C at 54 s and about 35.01 °C at 55
            // s, so every row up to 55 s is uncapped.
            Assert.All(power.Where(p => p.XValue <= 55), p => Assert.Equal(10, p.YValue));
            // Compared to 9 decimal places.
            Assert.Equal(cappedPower, power.Single(p => p.XValue == 56).YValue, 9);
            IThermalEvent first = results.GetThermalEvents().First();
            Assert.Equal(56, first.Time);
            // Each policy here has a single zone or relationship, so the event holds exactly one
            // zone entry.
            Assert.Equal(toState, first.Zones.Single().ToState);
            Assert.True(first.Zones.Single().SensorValues["S1"] > 35);
        }
    }
}
