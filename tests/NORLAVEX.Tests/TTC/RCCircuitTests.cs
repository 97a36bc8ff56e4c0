using System.Linq;
using Intel.NORLAVEX.TTC.Models.RCNetwork;
using MathNet.Numerics.LinearAlgebra;
using Xunit;

namespace NORLAVEX.Tests.TTC
{
    /// <summary>
    /// The state space keeps the power inputs at -1 per watt, so C·A⁻¹·B gives each output's
    /// steady rise over ambient per watt of each input.
    /// </summary>
    public class RCCircuitTests
    {
        [Fact]
        public void FanlessLayoutDrainsAllHeatThroughTheSkin()
        {
            var model = new FanlessRCNetworkModel { Resistors = new[] { 1.0, 2.0, 3.0, 4.0, 5.0, 7.0 }, Capacitors = new[] { 1.0, 2.0, 3.0, 4.0, 5.0 } };
            Matrix<double> a, b, c;

            model.ToCircuit().ToStateSpace(out a, out b, out c);

            var gain = c * a.Inverse() * b;
            // Tj to skin runs through Rj-hp + Rhp-fin + Rfin-skin (6) in parallel with Rj-mb + Rmb-skin (12).
            Assert.Equal(4.0 + 6.0 * 12.0 / 18.0, gain[0, 0], 9);
            Assert.Equal(4.0, gain[3, 0], 9);
            Assert.Equal(4.0, gain[3, 1], 9);
            Assert.Equal(-1.0 / 5.0, b[4, 1], 9);
            Assert.Equal(-(1.0 / 5.0 + 1.0 / 7.0) / 5.0, a[4, 4], 9);
        }

        [Fact]
        public void FannedLayoutBalancesHeatLeavingThroughItsThreeAmbientLinks()
        {
            var model = new FannedRCNetworkModel { Resistors = new[] { 1.0, 2.0, 3.0, 4.0, 5.0, 6.0, 7.0, 8.0 }, Capacitors = Enumerable.Repeat(2.0, 6).ToArray() };
            var circuit = model.ToCircuit();
            Matrix<double> a, b, c;

            circuit.ToStateSpace(out a, out b, out c);

            var gain = c * a.Inverse() * b;
            foreach (var input in new[] { 0, 1 })
            {
                // Rskin-air from Tskin, Rmb-air from Tmb and Rsys from Tlocalair reach ambient.
                var rises = circuit.EdgeResistances.Where(e => e.Node2 == -999).Sum(e => gain[e.Node1, input] / e.Resistance);
                Assert.Equal(1.0, rises, 9);
            }
            Assert.Equal(6, c.RowCount);
            Assert.True(gain[5, 1] > gain[0, 1]);
        }
    }
}
