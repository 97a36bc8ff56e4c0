/*
 * Round-trips a local Trace class holding DataPoint values through the XmlSerialize and
 * XmlDeserialize helpers of SerializationUtilities. The output must start with the bare root
 * element, so there is no XML declaration, and it must carry no namespace attributes. The points
 * must come back with the same X and Y values.
 */
using System.Collections.Generic;
using System.Linq;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.Common.Utilities;
using Xunit;

namespace NORLAVEX.Tests.Common
{
    public class SerializationTests
    {
        /// <summary>
        /// This nested type's class name becomes the root element that the StartsWith assertion
        /// expects.
        /// </summary>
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

    }
}
