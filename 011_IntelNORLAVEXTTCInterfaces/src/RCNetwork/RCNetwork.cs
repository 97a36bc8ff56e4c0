/*
 * Holds the data for an RC circuit: nodes with capacitance, resistor edges joining two node IDs,
 * named voltage and current sources placed on nodes, and output node IDs. IRCCircuit collects
 * these arrays and turns them into matrices through ToStateSpace.
 */
using MathNet.Numerics.LinearAlgebra;

namespace Intel.NORLAVEX.TTC.Interfaces.RCNetwork
{
    public static class Constants
    {
        /// <summary>
        /// Node index that stands for ground; GND_NODE_NAME gives the name used for it.
        /// </summary>
        public const int GND_NODE_IDX = -999;
        public const string GND_NODE_NAME = "Ambient";
    }

    public struct ResistorEdge
    {
        public int Node1;
        public int Node2;

        public double Resistance;
        public ResistorEdge(int n1, int n2, double res)
        {
            Node1 = n1;
            Node2 = n2;
            Resistance = res;
        }
    }

    public struct VoltageSource
    {
        public string Name;
        public int NodeID;
    }

    public struct CurrentSource
    {
        public string Name;
        public int NodeID;
    }

    public struct CircuitNode
    {
        public string Name;
        public int ID;
        public double Capacitance;
    }

    public interface IRCCircuit
    {
        CircuitNode[] Nodes { get; set; }
        ResistorEdge[] EdgeResistances { get; set; }

        VoltageSource[] VoltSources { get; set; }
        CurrentSource[] CurrSources { get; set; }

        int[] OutputNodes { get; set; }

        /// <summary>
        /// Returns A, B and C as out parameters, so every implementation must assign all three
        /// before it returns.
        /// </summary>
        void ToStateSpace(out Matrix<double> A, out Matrix<double> B, out Matrix<double> C);
    }
}
