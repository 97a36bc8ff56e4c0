using System.IO;
using System.Linq;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.TTC.Models;
using Intel.NORLAVEX.TTC.Models.ThermalManagement.DPTF;
using Intel.NORLAVEX.TTC.ViewModels.ThermalManagement.DPTF;
using NORLAVEX.Tests.TTC;
using Xunit;

namespace NORLAVEX.Tests.ViewModels
{
    public class DPTFPolicyViewModelTests
    {
        /// <summary>
        /// A device throttling CPU is placed at the top priority of the relationship for sensor
        /// S1, limited to 50 °C, then renamed; the saved policy is valid and reads back the same,
        /// and S1 is no longer offered.
        /// </summary>
        [Fact]
        public void PolicyBuiltInTheEditorIsSavedAndReloaded()
        {
            var dir = TtcData.NewFolder();
            var path = Path.Combine(dir, "Dptf.xml");
            var vm = new DPTFPolicyViewModel(new DPTFThermalPolicy()) { FileName = path, Characterization = TtcData.Characterization(dir, new[] { "CPU" }) };
            vm.AddDeviceCommand.Execute(null);
            var device = vm.Devices.Single();
            Assert.Equal(new[] { "CPU" }, device.AvailableSources);
            device.AddSourceToDevice("CPU");
            vm.AddSensor("S1");
            Assert.Empty(vm.AvailableSensors);
            var relationship = vm.ThermalRelationships.Single();
            relationship.Threshold = 50;
            relationship.AddDevice(relationship.AvailableDevices.Single());
            device.Name = "Fan";
            Assert.True(vm.HasChanges);

            vm.SaveCommand.Execute(null);
            Assert.False(vm.HasChanges);

            var saved = (DPTFThermalPolicy)new ConfigFile { Location = path }.GetThermalManagementPolicy();
            saved.Validate();
            var reloaded = new DPTFPolicyViewModel(saved).ThermalRelationships.Single();
            Assert.Equal("S1", reloaded.SensorName);
            Assert.Equal(50, reloaded.Threshold);
            Assert.Equal(device.Name, reloaded.DevicesByPriority.Single(x => x.Priority == 10).Devices.Single().Name);
            Assert.Equal(new[] { "CPU" }, saved.Devices.Single().Sources.Select(x => x.Name));
        }
    }
}
