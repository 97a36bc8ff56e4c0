using System.IO;
using System.Linq;
using System.Xml.Linq;
using Intel.NORLAVEX.TTC.Models.ThermalManagement;
using Xunit;

namespace NORLAVEX.Tests.TTC
{
    public class PolicyImportTests
    {
        [Fact]
        public void ThermalDaemonSensorAndThrottleFilesBecomeAPolicy()
        {
            var dir = TtcData.NewFolder();
            File.WriteAllText(Path.Combine(dir, "thermal_sensor_config.xml"),
                "<thermalconfig><ConfigFileVersion>2.5</ConfigFileVersion>" +
                "<Sensor><SensorName>S1</SensorName><SensorPath>/sys/s1</SensorPath><InputTemp>temp1_input</InputTemp></Sensor>" +
                "<Zone><ZoneID>3</ZoneID><ZoneName>Skin</ZoneName><SupportsUEvent>0</SupportsUEvent><DebounceInterval>2000</DebounceInterval>" +
                "<PollDelay><DelayNormal>5000</DelayNormal><DelayWarning>2000</DelayWarning></PollDelay>" +
                "<ZoneThreshold><ZoneThresholdNormal>0</ZoneThresholdNormal><ZoneThresholdWarning>45000</ZoneThresholdWarning></ZoneThreshold>" +
                "<SensorAttrib><SensorName>S1</SensorName></SensorAttrib></Zone></thermalconfig>");
            File.WriteAllText(Path.Combine(dir, "thermal_throttle_config.xml"),
                "<thermalthrottleconfig>" +
                "<ContributingDeviceInfo><CDeviceName>CPU</CDeviceName><CDeviceID>1</CDeviceID><CDeviceClassPath>/c</CDeviceClassPath><CDeviceThrottlePath>/t</CDeviceThrottlePath></ContributingDeviceInfo>" +
                "<ContributingDeviceInfo><CDeviceName>GPU</CDeviceName><CDeviceID>2</CDeviceID></ContributingDeviceInfo>" +
                "<ZoneThrottleInfo><ZoneID>3</ZoneID><CriticalShutDown>1</CriticalShutDown>" +
                "<CoolingDeviceInfo><CoolingDevId>1</CoolingDevId></CoolingDeviceInfo><CoolingDeviceInfo><CoolingDevId>2</CoolingDevId></CoolingDeviceInfo>" +
                "</ZoneThrottleInfo></thermalthrottleconfig>");

            var policy = ThermalPolicyImporter.ImportXML(XDocument.Load(Path.Combine(dir, "thermal_sensor_config.xml")), XDocument.Load(Path.Combine(dir, "thermal_throttle_config.xml")));

            Assert.Equal("/sys/s1", policy.SensorsList.Single().SensorPath);
            Assert.Equal(new[] { "CPU", "GPU" }, policy.ThrottleDevices.Select(d => d.CDeviceName));
            var zone = policy.ZonesList.Single();
            Assert.Equal(2.0, zone.DebounceInterval, 9);
            Assert.Equal(1, zone.CriticalShutdown);
            Assert.Equal(new[] { "Normal", "Warning" }, zone.ZoneStates.Select(s => s.Name));
            Assert.Equal(new[] { 5.0, 2.0 }, zone.ZoneStates.Select(s => s.PollDelay));
            Assert.Equal(45.0, zone.ZoneStates[1].SensorsThresholds.Single(t => t.Sensor == "S1").Threshold, 9);
            Assert.All(zone.ZoneStates, s => Assert.Equal(new[] { "CPU", "GPU" }, s.DevicesStates.Select(d => d.Device)));
        }
    }
}
