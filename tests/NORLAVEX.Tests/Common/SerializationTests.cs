using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Intel.NORLAVEX.Common.Extensions;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.Common.Utilities;
using Xunit;

namespace NORLAVEX.Tests.Common
{
    public class SerializationTests
    {
        public class Trace
        {
            public string Name { get; set; }
            public List<DataPoint> Points { get; set; }
        }

        [Fact]
        public void XmlRoundTripKeepsThePointsWithoutDeclarationOrNamespaces()
        {
            var trace = new Trace { Name = "SoC", Points = new List<DataPoint> { new DataPoint(0, 25), new DataPoint(1.5, 40.25) } };

            var xml = SerializationUtilities.XmlSerialize<Trace>(trace);
            var copy = SerializationUtilities.XmlDeserialize<Trace>(xml);

            Assert.StartsWith("<Trace>", xml);
            Assert.DoesNotContain("xmlns", xml);
            Assert.Equal("SoC", copy.Name);
            Assert.Equal(new[] { 0, 1.5 }, copy.Points.Select(p => p.XValue));
            Assert.Equal(new[] { 25, 40.25 }, copy.Points.Select(p => p.YValue));
        }

        [Fact]
        public void SettingsWrittenAsElementsReadBack()
        {
            var doc = new XmlDocument();
            var root = doc.CreateElement("SettingsModel");
            doc.AppendChild(root);
            doc.CreateElement(root, "DoSkin", true);
            doc.CreateElement(root, "SteadyPeriod", 30u);
            doc.CreateElement(root, "DoAmbient", "");
            doc.CreateElementFromCollection(root, "Hotspots", new[] { "Back", "Front" });

            var copy = new XmlDocument();
            copy.LoadXml(doc.OuterXml);
            var model = copy.SelectSingleNode("SettingsModel");

            Assert.True(model.SelectSingleNode("DoSkin").InnerText.ToBoolean());
            Assert.False(model.SelectSingleNode("DoAmbient").InnerText.ToBoolean());
            Assert.Equal(30u, model.SelectSingleNode("SteadyPeriod").InnerText.ToUnsignedInteger());
            Assert.Equal(new List<string> { "Back", "Front" }, model.SelectSingleNode("Hotspots").RestoreStringListFromXml());
        }
    }
}
