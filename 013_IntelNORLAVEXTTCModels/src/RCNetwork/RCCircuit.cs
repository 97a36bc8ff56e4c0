using Intel.NORLAVEX.TTC.Interfaces.RCNetwork;
using System;
using System.Linq;
using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations;
using MathNet.Numerics.LinearAlgebra;

namespace Intel.NORLAVEX.TTC.Models.RCNetwork
{
    public class RCCircuit : IRCCircuit
    {
        #region Properties

        /// <summary>
        /// Collection of nodes
        /// </summary>
        public CircuitNode[] Nodes { get; set; }

        /// <summary>
        /// Collection of resistor edges
        /// </summary>
        public ResistorEdge[] EdgeResistances { get; set; }

        /// <summary>
        /// Collection of voltage sources
        /// </summary>
        public VoltageSource[] VoltSources { get; set; }
        
        /// <summary>
        /// Collection of current sources
        /// </summary>
        public CurrentSource[] CurrSources { get; set; }

        /// <summary>
        /// Collection of indices of output nodes
        /// </summary>
        public int[] OutputNodes { get; set; }

        #endregion

        #region Constructors

        public RCCircuit()
        {
            var outNodes = new int[0];

            VoltSources = new VoltageSource[0];
            CurrSources = new CurrentSource[0];
            OutputNodes = outNodes;
        }
        /// <summary>
        /// Builds dx/dt = A x + B u, y = C x. States are the capacitive nodes only. Inputs are
        /// ordered voltage sources first, then current sources. Node IDs are assumed to place every
        /// voltage-source node before the capacitive nodes, so state index = node ID -
        /// VoltSources.Length. Every input enters negated (a fixed temperature with -1/R, a power with
        /// -1), so for either kind C·A⁻¹·B is the steady gain and RCNetworkModelConverter.Convert
        /// takes residue / pole as the thermal resistance.
        /// </summary>
        public void ToStateSpace(out Matrix<double> A, out Matrix<double> B, out Matrix<double> C)
        {
            int numInputNodes = VoltSources.Length;
            int numOutputNodes = OutputNodes.Length;
            int numRCNodes = Nodes.Count(x => x.Capacitance > 0.0);

            // Every node must be either a zero-capacitance input node or a capacitive state.
            // Example: 5 nodes with 2 voltage sources needs exactly 3 nodes with positive
            // capacitance.
            if (numRCNodes != Nodes.Length - numInputNodes) throw new Exception("Number of zero nodes should be equal to number of input nodes.");
            foreach (var v in VoltSources)
            {
                if (Nodes[v.NodeID].Capacitance != 0.0)
                {
                    throw new Exception("Capacitance for input nodes should be zero.");
                }
            }
            // Any empty dimension would give a degenerate matrix, so it is rejected before
            // allocation.
            if (numRCNodes == 0 || (VoltSources.Length + CurrSources.Length) == 0 || numOutputNodes == 0)
                throw new Exception("Number of nodes, input nodes and output nodes shouldn't be zero.");

            // Creates A, B and C matrices from device description
            // output node indices are passed explicitly
            // -999 signifies one port resistor
            // D = 0 by definition

            int numNodes = numRCNodes;
            int numStates = numNodes;

            A = Matrix<double>.Build.Dense(numStates, numStates);
            B = Matrix<double>.Build.Dense(numStates, numInputNodes + CurrSources.Length);
            C = Matrix<double>.Build.Dense(numOutputNodes, numStates);
            A.Clear();
            B.Clear();
            C.Clear();

            // output matrix
            for (int i = 0; i < numOutputNodes; i++)
            {
                // Output indices are node IDs, so shifting them by the input count turns them into
                // state indices. Example: node 4 with 2 inputs maps to state 2.
                int n = OutputNodes[i] - numInputNodes; // zero node removed
                if ((n < 0) || (n >= numStates))
                {
                    throw new Exception(String.Format("Invalid output node index {0}", n));
                }
                C[i, n] = 1.0;
            }

            //Nodal Conductance matrix
            double[] G = new double[numStates];

            // temperature dynamics
            //Fill up device edges
            foreach (var edge in EdgeResistances)
            {
                if (edge.Resistance <= 0.0)
                {
                    throw new Exception("All resistance values should be greater than zero");
                }
                var node1 = edge.Node1;
                var node2 = edge.Node2;

                //P2 Conductance
                var cond = 1.0 / edge.Resistance;

                // A self-loop would add and subtract the same conductance on one diagonal, so it
                // is treated as malformed input.
                if (node1 == node2) throw new Exception("Unexpected resistance loop");

                //-999 assume only one DIRECTED edge
                if (node1 == -999) { node1 = node2; node2 = -999; }

                //Check if there are input temperature Nodes
                var input1 = -1;
                var input2 = -1;

                for (int j = 0; j < VoltSources.Length; j++)
                {
                    if (node1 == VoltSources[j].NodeID) { input1 = j; }
                    if (node2 == VoltSources[j].NodeID) { input2 = j;};
                }

                //P2 Edge both nodes are internal nodes
                if ((input1 < 0) && (input2 < 0))
                {
                    //P1 (-999) One Port setting
                    if (node2 == -999)
                    {
                        // A one-port resistor only drains its node, so it adds to the diagonal and
                        // has no off-diagonal partner.
                        G[node1 - numInputNodes] += cond;
                    }
                    //P2 NORMAL SETTINGS BOTH INTERNAL NODES
                    else
                    {
                        //Adjust index because input nodes are not included as internal nodes
                        node1 -= numInputNodes;
                        node2 -= numInputNodes;
                        // The symmetric off-diagonal entries hold +1/R. The diagonal receives -ΣG
                        // later.
                        A[node1, node2] = A[node2, node1] = cond;
                        G[node1] += cond;
                        G[node2] += cond;
                    }
                }
                //P3 One node is internal and another is an external (input) node
                else
                {
                    // A resistor between two fixed-temperature inputs has no state to affect.
                    if ((input1 >= 0) && (input2 >= 0))
                    {
                        throw new Exception("Unexpected resistance between interface nodes");
                    }

                    //Generalize the case for either input1 > 0 or input2 > 0
                    if (input1 < 0)
                    {
                        // The edge is normalized so that node1 is the input and node2 is the
                        // internal node, and input1 indexes its voltage source column.
                        input1 = input2;
                        var temp = node1;
                        node1 = node2;
                        node2 = temp;
                    }
                    //P3 Adjust index
                    node2 -= numInputNodes;

                    //Proper usage of the input vector, negated like the power inputs
                    B[node2, input1] = -cond;

                    // Conduction to a fixed input still leaves the node, so it counts toward the
                    // diagonal term.
                    G[node2] += cond;
                }
            }

            #region Second Filling up loops
            for (int i = 0; i < numStates; i++)
            {
                // Each diagonal becomes minus the total conductance attached to the node, making
                // every row of [A | -B_voltage] sum to zero.
                A[i, i] -= G[i];
            }

            //Add Power inputs 
            for (int i = 0; i < CurrSources.Length; i++)
            {
                var pin = CurrSources[i].NodeID - numInputNodes;
                var index = i + VoltSources.Length;
                // Current-source columns follow the voltage-source columns. A unit power input
                // enters with -1.0 in this column.
                B[pin, index] = -1.0;
            }
            #endregion

            #region Final Multiply power temperature and nodes
            // This holds C⁻¹ per state. The loop overwrites every diagonal entry before it is
            // used.
            var BigD = Matrix<double>.Build.Diagonal(numStates,numStates);
            // This assumes nodes from numInputNodes onward are exactly the capacitive ones,
            // matching the earlier index shift.
            for (int i = numInputNodes; i < Nodes.Length; i++)
            {
                var cap = Nodes[i].Capacitance;
                if (cap <= 0.0)
                {
                    throw new Exception("Internal node capacitance should be greater than zero");
                }
                var node = i - numInputNodes;
                BigD[node, node] = 1.0 / cap;
            }
            // Scaling both matrices by 1/C turns conductance balance into temperature rate.
            // Example: C = 2 and G = 0.5 gives A[i,i] = -0.25.
            A = BigD * A;
            B = BigD * B;
            #endregion
        }

        #endregion
    }
}
