/*
 * Writes characterization, profile and policy files into a fresh temporary folder and reads each
 * back through ConfigFile, so tests load them the same way the application does. Every source has
 * the same first-order constants: resistance 1.5 to S1, 2.0 to itself, and a time constant of 50.
 * File names are fixed within a folder, so a second call of the same helper in one folder
 * overwrites the first file. Tests therefore start with NewFolder.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.TTC.Interfaces;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.TTC.Interfaces.PowerProfile;
using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement;
using Intel.NORLAVEX.TTC.Models;

namespace NORLAVEX.Tests.TTC
{
    /// <summary>
    /// Writes the small files the TTC tests run on: a characterization with one sensor S1 and
    /// first-order constants from every source to S1 and to the source itself, power profile CSVs
    /// and policies.
    /// </summary>
    internal static class TtcData
    {
        /// <summary>
        /// Ambient is written into each profile row. SensorR and SourceR become the resistance
        /// coefficients, and Tau is the time constant of every node.
        /// </summary>
        public const double Ambient = 25, SensorR = 1.5, SourceR = 2.0, Tau = 50;

        public static string NewFolder()
        {
            // Format "N" gives 32 hex digits without dashes, so each call gets its own folder.
            var dir = Path.Combine(Path.GetTempPath(), "ttc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>The exact first-order rise of a sensor with resistance r under a power step.</summary>
        public static double Step(double power, double r, double t)
        {
            // For example, Step(10, 1.5, 55) = 25 + 15(1 - e^(-1.1)) ≈ 35.01.
            return Ambient + power * r * (1 - Math.Exp(-t / Tau));
        }

        public static ITransientCharacterization Characterization(string dir, string[] sources, string sourceWithoutSensorNode = null)
        {
            // Invariant culture writes a decimal point whatever the thread's culture, so the XML
            // parses the same everywhere.
            Func<double, string> n = v => v.ToString(CultureInfo.InvariantCulture);
            // Builds one constants table. For sensors there is a single path at S1 with a node per
            // source, except sourceWithoutSensorNode. For sources each source gets a path holding
            // only its own node. With CPU and GPU, the sensor table holds S1 with CPU and GPU, and
            // the source table holds CPU with CPU and GPU with GPU.
            Func<string, string, Func<string, string>, string> table = (trace, type, node) =>
                "<TransientConstants><Name>" + trace + "</Name><Type>" + type + "</Type><Paths>" +
                string.Concat((trace == "ThermalSensors" ? new[] { "S1" } : sources).Select(location =>
                    "<TransientConstantPath><Location>" + location + "</Location><Nodes>" +
                    string.Concat(sources.Where(s => trace != "ThermalSensors" || s != sourceWithoutSensorNode)
                        .Where(s => trace == "ThermalSensors" || s == location).Select(node)) +
                    "</Nodes></TransientConstantPath>")) + "</Paths></TransientConstants>";
            // The three node builders differ only in the coefficient they write.
            Func<string, string> resistance = s => "<TransientConstantNode><Source>" + s + "</Source><Type>FirstOrder</Type><CoefA>" + n(SensorR) + "</CoefA></TransientConstantNode>";
            Func<string, string> ownResistance = s => "<TransientConstantNode><Source>" + s + "</Source><Type>FirstOrder</Type><CoefA>" + n(SourceR) + "</CoefA></TransientConstantNode>";
            Func<string, string> tau = s => "<TransientConstantNode><Source>" + s + "</Source><Type>FirstOrder</Type><CoefA>" + n(Tau) + "</CoefA></TransientConstantNode>";

            // Four tables are written: sensor resistances, sensor time constants, source
            // resistances and source time constants. The default capacitance is Tau / SourceR =
            // 25.
            var xml = "<?xml version=\"1.0\"?><TransientCharacterization>" +
                "<TransientCharacterizationInformation><Name>Test platform</Name></TransientCharacterizationInformation>" +
                "<ThermalSources>" + string.Concat(sources.Select(s => "<ThermalSource><Name>" + s + "</Name><DefaultThermalCapacitance>" + n(Tau / SourceR) + "</DefaultThermalCapacitance></ThermalSource>")) + "</ThermalSources>" +
                "<ThermalSensors><string>S1</string></ThermalSensors>" +
                "<TransientConstantList>" +
                table("ThermalSensors", "ThermalResistances", resistance) + table("ThermalSensors", "TimeConstants", tau) +
                table("ThermalSources", "ThermalResistances", ownResistance) + table("ThermalSources", "TimeConstants", tau) +
                "</TransientConstantList></TransientCharacterization>";
            var path = Path.Combine(dir, "Characterization.xml");
            File.WriteAllText(path, xml);
            // Other tests open "Characterization.xml" in the same folder by path, so this name
            // matters.
            return new ConfigFile { Location = path }.GetCharacterization();
        }

        /// <summary>A CSV profile from 0 to end in steps of step seconds, with constant source powers.</summary>
        public static IPowerProfile Profile(string dir, double step, double end, params Tuple<string, double>[] sources)
        {
            // The header is Time, Ambient, then the source names in argument order.
            var csv = new StringBuilder("Time,Ambient," + string.Join(",", sources.Select(s => s.Item1)));
            // Each row holds the time, the ambient and every source's constant power, in header
            // order.
            for (var t = 0.0; t <= end; t += step)
                csv.Append("\n" + string.Join(",", new[] { t, Ambient }.Concat(sources.Select(s => s.Item2)).Select(v => v.ToString(CultureInfo.InvariantCulture))));
            var path = Path.Combine(dir, "Profile.csv");
            File.WriteAllText(path, csv.ToString());
            return new ConfigFile { Location = path }.GetPowerProfile();
        }

        public static IThermalManagementPolicy Policy(string dir, string xml)
        {
            var path = Path.Combine(dir, "Policy.xml");
            File.WriteAllText(path, xml);
            return new ConfigFile { Location = path }.GetThermalManagementPolicy();
        }

        /// <summary>The policy manager as the simulation page makes it.</summary>
        public static IThermalPolicyManager Manager(ITransientCharacterization characterization, IPowerProfile profile, IThermalManagementPolicy policy)
        {
            // The manager comes from ObjectFactory by interface, then gets its policy, profile and
            // characterization.
            var manager = new ObjectFactory().CreateObject<IThermalPolicyManager>();
            manager.Policy = policy;
            manager.Profile = profile;
            manager.Characterization = characterization;
            return manager;
        }
    }
}
