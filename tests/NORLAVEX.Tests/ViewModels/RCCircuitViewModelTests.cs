using System;
using System.Linq;
using Intel.NORLAVEX.TTC.ViewModels.PlatformEditing;
using Xunit;

namespace NORLAVEX.Tests.ViewModels
{
    public class RCCircuitViewModelTests
    {
        /// <summary>
        /// Die (25 J/K, fed by CPU, read as output) is tied through 2 K/W to Board, whose
        /// temperature a source fixes. The circuit puts Board first, as the state space wants,
        /// so Die is the one state: dT/dt = (T_board - T_die) / 50 - P_cpu / 25.
        /// </summary>
        [Fact]
        public void TablesGiveTheCircuitsStateSpace()
        {
            var circuit = new RCCircuitViewModel();
            circuit.Nodes.Add(new RCCircuitViewModel.NodeItem { Name = "Die", Capacitance = 25, IsOutput = true });
            circuit.Nodes.Add(new RCCircuitViewModel.NodeItem { Name = "Board" });
            circuit.Resistors.Add(new RCCircuitViewModel.ResistorItem { Node1 = "Die", Node2 = "Board", Resistance = 2 });
            circuit.Sources.Add(new RCCircuitViewModel.SourceItem { Name = "CPU", Node = "Die" });
            circuit.Sources.Add(new RCCircuitViewModel.SourceItem { Name = "Tboard", Node = "Board", IsTemperature = true });
            circuit.Validate();

            MathNet.Numerics.LinearAlgebra.Matrix<double> a, b, c;
            var rc = circuit.GetCircuit();
            rc.ToStateSpace(out a, out b, out c);

            Assert.Equal(new[] { "Board", "Die" }, rc.Nodes.Select(x => x.Name));
            Assert.Equal(-1.0 / 50, a[0, 0], 12);
            Assert.Equal(new[] { 1.0 / 50, -1.0 / 25 }, b.Row(0).ToArray());
            Assert.Equal(1, c[0, 0]);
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
