using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Intel.NORLAVEX.TTC.Interfaces.RCNetwork;
using Intel.NORLAVEX.TTC.Models.RCNetwork;

namespace Intel.NORLAVEX.TTC.ViewModels.PlatformEditing
{
    /// <summary>
    /// An RC circuit entered as tables: nodes with their capacitance, resistors between two nodes
    /// (or a node and ambient), sources feeding nodes and the nodes taken as outputs.
    /// </summary>
    public class RCCircuitViewModel
    {
        /// <summary>
        /// A node; a node fed by a temperature source has no capacitance.
        /// </summary>
        public class NodeItem
        {
            public string Name { get; set; }
            public double Capacitance { get; set; }
            /// <summary>
            /// True when the node's temperature is an output (a sensor).
            /// </summary>
            public bool IsOutput { get; set; }
        }

        /// <summary>
        /// A resistor between two nodes given by name; "Ambient" is the ambient temperature.
        /// </summary>
        public class ResistorItem
        {
            public string Node1 { get; set; }
            public string Node2 { get; set; }
            public double Resistance { get; set; }
        }

        /// <summary>
        /// A source feeding a node: power into it, or (IsTemperature) a fixed temperature.
        /// </summary>
        public class SourceItem
        {
            public string Name { get; set; }
            public string Node { get; set; }
            public bool IsTemperature { get; set; }
        }

        public RCCircuitViewModel()
        {
            Nodes = new ObservableCollection<NodeItem>();
            Resistors = new ObservableCollection<ResistorItem>();
            Sources = new ObservableCollection<SourceItem>();
        }

        public ObservableCollection<NodeItem> Nodes { get; protected set; }
        public ObservableCollection<ResistorItem> Resistors { get; protected set; }
        public ObservableCollection<SourceItem> Sources { get; protected set; }

        /// <summary>
        /// The names a resistor end or a source can name.
        /// </summary>
        public IEnumerable<string> NodeNames
        {
            get { return new[] { Constants.GND_NODE_NAME }.Concat(Nodes.Select(x => x.Name)); }
        }

        /// <summary>
        /// Throws with a message naming the first problem found.
        /// </summary>
        public void Validate()
        {
            if (Nodes.Any(x => string.IsNullOrWhiteSpace(x.Name)))
                throw new Exception("Every node needs a name.");
            var duplicate = Nodes.GroupBy(x => x.Name).FirstOrDefault(x => x.Count() > 1);
            if (duplicate != null)
                throw new Exception("Node name '" + duplicate.Key + "' is used more than once.");
            if (Nodes.Any(x => x.Name == Constants.GND_NODE_NAME))
                throw new Exception("'" + Constants.GND_NODE_NAME + "' is the ambient node and cannot be a node name.");
            if (Sources.Any(x => string.IsNullOrWhiteSpace(x.Name)))
                throw new Exception("Every source needs a name.");
            foreach (var source in Sources.Where(x => !Nodes.Any(n => n.Name == x.Node)))
                throw new Exception("Source '" + source.Name + "' feeds no node.");
            foreach (var resistor in Resistors.Where(x => !NodeNames.Contains(x.Node1) || !NodeNames.Contains(x.Node2)))
                throw new Exception("A resistor connects an unknown node.");
            foreach (var node in Nodes.Where(x => Sources.Any(s => s.IsTemperature && s.Node == x.Name) ? x.Capacitance != 0 : x.Capacitance <= 0))
                throw new Exception("Node '" + node.Name + "' needs a capacitance above zero, or zero when a temperature source feeds it.");

            // Builds the state space once, which checks the resistances and dimensions.
            MathNet.Numerics.LinearAlgebra.Matrix<double> a, b, c;
            GetCircuit().ToStateSpace(out a, out b, out c);
        }

        /// <summary>
        /// The circuit, its nodes ordered with the temperature-source nodes first as the state
        /// space expects.
        /// </summary>
        public IRCCircuit GetCircuit()
        {
            var ordered = Nodes.OrderBy(x => Sources.Any(s => s.IsTemperature && s.Node == x.Name) ? 0 : 1).ToList();
            Func<string, int> id = name => name == Constants.GND_NODE_NAME ? Constants.GND_NODE_IDX : ordered.FindIndex(x => x.Name == name);

            return new RCCircuit
            {
                Nodes = ordered.Select((x, i) => new CircuitNode { Name = x.Name, ID = i, Capacitance = x.Capacitance }).ToArray(),
                EdgeResistances = Resistors.Select(x => new ResistorEdge(id(x.Node1), id(x.Node2), x.Resistance)).ToArray(),
                VoltSources = Sources.Where(x => x.IsTemperature).Select(x => new VoltageSource { Name = x.Name, NodeID = id(x.Node) }).ToArray(),
                CurrSources = Sources.Where(x => !x.IsTemperature).Select(x => new CurrentSource { Name = x.Name, NodeID = id(x.Node) }).ToArray(),
                OutputNodes = ordered.Select((x, i) => x.IsOutput ? i : -1).Where(i => i >= 0).ToArray()
            };
        }
    }
}
