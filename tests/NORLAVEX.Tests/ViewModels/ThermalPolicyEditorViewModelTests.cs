/*
 * Drives the thermal policy editor view model without a UI, building or importing a policy through
 * its commands and helper methods and then reading back its sensors, throttle devices and zones.
 * The first test creates and links the items, renames them, saves to XML and builds a second view
 * model from the saved file. The second writes a sensor.xml and throttle.xml pair to a new folder
 * and checks how Import maps them into one zone. HasChanges is checked after edits, saves and
 * imports.
 */
using System.IO;
using System.Linq;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.TTC.Models;
using Intel.NORLAVEX.TTC.Models.ThermalManagement;
using Intel.NORLAVEX.TTC.ViewModels.ThermalManagement;
using NORLAVEX.Tests.TTC;
using Xunit;

namespace NORLAVEX.Tests.ViewModels
{
    public class ThermalPolicyEditorViewModelTests
    {
        /// <summary>
        /// A sensor, a device with one throttle state and a zone whose state holds both are built
        /// through the editors; renaming the device and its state reaches the zone, the saved
        /// policy reads back with the zone state as edited, and a later edit of the state's max
        /// power is flagged.
        /// </summary>
        [Fact]
        public void PolicyBuiltInTheEditorIsSavedAndReloaded()
        {
            var dir = TtcData.NewFolder();
            var vm = new ThermalPolicyEditorViewModel(new ThermalManagementPolicy());
            vm.AddSensorCommand.Execute(null);
            vm.AddThrottleDeviceCommand.Execute(null);
            vm.AddZoneCommand.Execute(null);
            var sensor = vm.Sensors.Single();
            var device = vm.ThrottleDevices.Single();
            var zone = vm.Zones.Single();
            // The device gets its throttle state and a CPU affected source here; the max power
            // edit after saving reaches that source through AffectedSources.Single().
            device.AddThrottleStateCommand.Execute(null);
            device.AddSourceToDevice("CPU");
            // The zone learns the sensor and device before its state is added, so the new state
            // starts with exactly one threshold and one device entry, which the Single() calls
            // below rely on.
            zone.AddSensorToStates(sensor.SensorName);
            zone.AddDeviceToStates(device.CDeviceName);
            zone.AddThermalState.Execute(null);
            var state = zone.ZoneStatesViewModels.Single();
            state.SensorsThresholds.Single().SensorThreshold = 45;
            state.DevicesStates.Single().DeviceState = device.ThrottleStates.Single().ThrottleStateName;

            // The renames come after the wiring, so the next assertion checks that the new device
            // and state names reach the zone instead of being set before it was linked.
            sensor.SensorName = "SKIN";
            device.CDeviceName = "CPU";
            device.ThrottleStates.Single().ThrottleStateName = "Slow";
            Assert.Equal("Slow", zone.AllDevicesAndStates.Single(x => x.Key == "CPU").Value.Single());
            Assert.True(vm.HasChanges);

            var path = Path.Combine(dir, "Policy.xml");
            vm.SaveAsCommand.Execute(path);
            Assert.False(vm.HasChanges);
            // The title follows the saved file name without its extension, so Policy.xml gives
            // Policy.
            Assert.Equal("Policy", vm.Title);
            device.ThrottleStates.Single().AffectedSources.Single().MaxPower = 3;
            Assert.True(vm.HasChanges);

            // A second view model built from the file on disk shows what was persisted, not what
            // the first one still holds in memory.
            var reloaded = new ThermalPolicyEditorViewModel(new ConfigFile { Location = path }.GetThermalManagementPolicy() as ThermalManagementPolicy) { FileName = path };
            var reloadedState = reloaded.Zones.Single().ZoneStatesViewModels.Single();
            Assert.Equal("SKIN", reloadedState.SensorsThresholds.Single().SensorName);
            Assert.Equal(45, reloadedState.SensorsThresholds.Single().SensorThreshold);
            Assert.Equal("CPU", reloadedState.DevicesStates.Single().DeviceName);
            Assert.Equal("Slow", reloadedState.DevicesStates.Single().DeviceState);
            Assert.Equal(new[] { "SKIN" }, reloaded.Sensors.Select(x => x.SensorName));
        }

        /// <summary>
        /// An Android sensor.xml and throttle.xml (version 2.5) replace the edited policy: the zone
        /// gets its states with the sensor's thresholds and the cooling device it names.
        /// </summary>
        [Fact]
        public void SensorAndThrottleFilesAreImported()
        {
            var dir = TtcData.NewFolder();
            var sensors = Path.Combine(dir, "sensor.xml");
            var throttle = Path.Combine(dir, "throttle.xml");
            // Thresholds are written in thousandths: the assertions below expect 40000 and 45000
            // to arrive as 40.0 and 45.0, and the Normal and Warm suffixes to become the state
            // names.
            File.WriteAllText(sensors, "<thermalconfig><ConfigFileVersion>2.5</ConfigFileVersion>" +
                "<Sensor><SensorName>SKIN</SensorName><SensorPath>/sys/skin</SensorPath></Sensor>" +
                "<Zone><ZoneID>0</ZoneID><ZoneName>Skin</ZoneName><DebounceInterval>2000</DebounceInterval>" +
                "<PollDelay><DelayNormal>1000</DelayNormal><DelayWarm>500</DelayWarm></PollDelay>" +
                "<ZoneThreshold><ZoneThresholdNormal>40000</ZoneThresholdNormal><ZoneThresholdWarm>45000</ZoneThresholdWarm></ZoneThreshold>" +
                "<SensorAttrib><SensorName>SKIN</SensorName></SensorAttrib></Zone></thermalconfig>");
            // The zone is matched by ZoneID 0 and the cooling device by CoolingDevId 1 against
            // CDeviceID 1, which is how the zone comes to select CPU; CriticalShutDown 1 reads
            // back as true.
            File.WriteAllText(throttle, "<ThermalThrottleConfig>" +
                "<ContributingDeviceInfo><CDeviceName>CPU</CDeviceName><CDeviceID>1</CDeviceID></ContributingDeviceInfo>" +
                "<ZoneThrottleInfo><ZoneID>0</ZoneID><CriticalShutDown>1</CriticalShutDown><CoolingDeviceInfo><CoolingDevId>1</CoolingDevId></CoolingDeviceInfo></ZoneThrottleInfo>" +
                "</ThermalThrottleConfig>");
            var vm = new ThermalPolicyEditorViewModel(new ThermalManagementPolicy());

            vm.Import(sensors, throttle);

            var zone = vm.Zones.Single();
            Assert.Equal("Skin", zone.ZoneName);
            Assert.True(zone.CriticalShutdown);
            Assert.Equal(new[] { "Normal", "Warm" }, zone.ZoneStatesViewModels.Select(x => x.ZoneStateName));
            Assert.Equal(new[] { 40.0, 45.0 }, zone.ZoneStatesViewModels.Select(x => x.SensorsThresholds.Single().SensorThreshold));
            Assert.Equal(new[] { "SKIN" }, zone.SelectedSensorsNames);
            Assert.Equal(new[] { "CPU" }, zone.SelectedDevicesNames);
            Assert.Equal("CPU", vm.ThrottleDevices.Single().CDeviceName);
            // The imported policy has not been saved, so the editor reports changes.
            Assert.True(vm.HasChanges);
        }
    }
}
