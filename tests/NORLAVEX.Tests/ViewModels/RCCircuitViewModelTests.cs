using System;
using System.Linq;
using Intel.NORLAVEX.TTC.ViewModels.PlatformEditing;
using MathWorks.MATLAB.NET.Arrays;
using Xunit;

namespace NORLAVEX.Tests.ViewModels
{
    public class RCCircuitViewModelTests
    {
        /// <summary>
        /// Die (25 J/K, fed by CPU, read as output) is tied through 2 K/W to Board, whose
        /// temperature a source fixes, and through 3 K/W to ambient. The circuit puts Board first,
        /// as the state space wants, so Die is the one state; every input enters negated, so with
        /// x = -T_die: dx/dt = -x / 30 - T_board / 50 - P_cpu / 25. By hand, at steady state
        /// T_die = 3 / (2 + 3) * T_board + 2 * 3 / (2 + 3) * P_cpu: 0.6 K/K and 1.2 K/W.
        /// </summary>
        [Fact]
        public void TablesGiveTheCircuitsStateSpace()
        {
            var circuit = new RCCircuitViewModel();
            circuit.Nodes.Add(new RCCircuitViewModel.NodeItem { Name = "Die", Capacitance = 25, IsOutput = true });
            circuit.Nodes.Add(new RCCircuitViewModel.NodeItem { Name = "Board" });
            circuit.Resistors.Add(new RCCircuitViewModel.ResistorItem { Node1 = "Die", Node2 = "Board", Resistance = 2 });
            circuit.Resistors.Add(new RCCircuitViewModel.ResistorItem { Node1 = "Die", Node2 = "Ambient", Resistance = 3 });
            circuit.Sources.Add(new RCCircuitViewModel.SourceItem { Name = "CPU", Node = "Die" });
            circuit.Sources.Add(new RCCircuitViewModel.SourceItem { Name = "Tboard", Node = "Board", IsTemperature = true });
            circuit.Validate();

            MathNet.Numerics.LinearAlgebra.Matrix<double> a, b, c;
            var rc = circuit.GetCircuit();
            rc.ToStateSpace(out a, out b, out c);

            Assert.Equal(new[] { "Board", "Die" }, rc.Nodes.Select(x => x.Name));
            Assert.Equal(-1.0 / 30, a[0, 0], 12);
            Assert.Equal(new[] { -1.0 / 50, -1.0 / 25 }, b.Row(0).ToArray());
            Assert.Equal(1, c[0, 0]);

            // The import from here on, past the runtime check that RCNetworkModelConverter.Convert
            // makes: the stand-in's pade, then Convert's sum of residue / pole per source.
            var fit = new CurveFitterDriver.CurveFitterDriver().pade(2, new MWNumericArray(a.ToArray()), new MWNumericArray(b.ToArray()), new MWNumericArray(c.ToArray()), new MWNumericArray(3));
            var poles = (double[, ,])fit[0].ToArray();
            var residues = (double[, ,])fit[1].ToArray();
            Func<int, double> resistance = source => Enumerable.Range(0, 3).Where(k => poles[k, 0, source] != 0).Sum(k => residues[k, 0, source] / poles[k, 0, source]);
            Assert.Equal(0.6, resistance(0), 9);
            Assert.Equal(1.2, resistance(1), 9);
        }

        /// <summary>
        /// A node fed by no temperature source needs a capacitance, and a resistor must join known
        /// nodes.
        /// </summary>
        [Fact]
        public void InvalidTablesAreRefused()
        {
            var circuit = new RCCircuitViewModel();
            circuit.Nodes.Add(new RCCircuitViewModel.NodeItem { Name = "Die", IsOutput = true });
            circuit.Sources.Add(new RCCircuitViewModel.SourceItem { Name = "CPU", Node = "Die" });
            Assert.Contains("capacitance", Assert.Throws<Exception>(() => circuit.Validate()).Message);

            circuit.Nodes[0].Capacitance = 25;
            circuit.Resistors.Add(new RCCircuitViewModel.ResistorItem { Node1 = "Die", Node2 = "Board", Resistance = 2 });
            Assert.Contains("unknown node", Assert.Throws<Exception>(() => circuit.Validate()).Message);
        }
    }
}
