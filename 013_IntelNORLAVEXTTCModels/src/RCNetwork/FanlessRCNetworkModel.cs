/*
 * Models a five-node RC network whose six resistances and five capacitances sit in flat arrays
 * addressed by the integer codes below. The constructor sizes both arrays and callers then fill
 * them by code. ToCircuit reads every slot into a new RCCircuit with named nodes, resistor edges,
 * two current sources and all five nodes as outputs. The label arrays follow the code order, so
 * ResistorNames[Rmb_skin] is "Rmb-skin".
 */
using Intel.NORLAVEX.TTC.Interfaces.RCNetwork;

namespace Intel.NORLAVEX.TTC.Models.RCNetwork
{
    public class FanlessRCNetworkModel : IRCNetworkModel
    {
        #region Codes for resistors and capacitors
        public const int Rj_hp = 0;
        public const int Rhp_fin = 1;
        public const int Rfin_skin = 2;
        public const int Rskin_air = 3;
        public const int Rj_mb = 4;
        public const int Rmb_skin = 5;
        /// <summary>
        /// Each count equals the highest code plus one; a new resistor needs its own code, a larger
        /// NUM_RES, a label at the same position and an edge in ToCircuit.
        /// </summary>
        public const int NUM_RES = 6;

        public const int Cj = 0;
        public const int Chp = 1;
        public const int Cfin = 2;
        public const int Cskin = 3;
        public const int Cmb = 4;
        public const int NUM_CAPS = 5;
        #endregion

        /// <summary>
        /// Replacement arrays need at least NUM_RES and NUM_CAPS entries, because ToCircuit reads
        /// Resistors[5] and Capacitors[4] and throws IndexOutOfRangeException on shorter arrays.
        /// </summary>
        public double[] Resistors { get; set; }
        public double[] Capacitors { get; set; }

        public string[] ResistorNames { get { return _ResistorNames; } }
        public string[] CapacitorNames { get { return _CapacitorNames; } }

        /// <summary>
        /// These arrays are static, so every instance returns the same objects and changing one
        /// element shows up in all instances.
        /// </summary>
        protected static string[] _ResistorNames = { "Rj-hp", "Rhp-fin", "Rfin-skin", "Rskin-air", "Rj-mb", "Rmb-skin" };
        protected static string[] _CapacitorNames = { "Cj", "Chp", "Cfin", "Cskin", "Cmb" };

        public FanlessRCNetworkModel()
        {
            this.Resistors = new double[NUM_RES];
            this.Capacitors = new double[NUM_CAPS];
        }

        /// <summary>
        /// Creates a new circuit on each call from whatever the two arrays hold at that moment.
        /// </summary>
        public IRCCircuit ToCircuit()
        {
            // Node IDs match their position in Nodes and the capacitor code they read, e.g. Tfin
            // has ID 2 and takes Capacitors[Cfin]. The edges give two paths from Tj (0) to Tskin
            // (3): 0-1-2-3 and 0-4-3. Only Rskin_air ends at -999, which is none of the node IDs 0
            // to 4. Qcpu enters at Tj and Qros at Tmb.
            RCCircuit c = new RCCircuit()
            {
                Nodes = new CircuitNode[] { 
                new CircuitNode() { Name = "Tj", ID = 0, Capacitance = this.Capacitors[Cj] },
                new CircuitNode() { Name = "Thp", ID = 1, Capacitance = this.Capacitors[Chp] },
                new CircuitNode() { Name = "Tfin", ID = 2, Capacitance = this.Capacitors[Cfin] },
                new CircuitNode() { Name = "Tskin", ID = 3, Capacitance = this.Capacitors[Cskin] },
                new CircuitNode() { Name = "Tmb", ID = 4, Capacitance =  Capacitors[Cmb] }},

                EdgeResistances = new ResistorEdge[]{
                new ResistorEdge(0, 1,  Resistors[Rj_hp]),
	            new ResistorEdge(1, 2,  Resistors[Rhp_fin]),
	            new ResistorEdge(2, 3,  Resistors[Rfin_skin]),
	            new ResistorEdge(3, -999,  Resistors[Rskin_air]),
	            new ResistorEdge(0, 4,  Resistors[Rj_mb]),
	            new ResistorEdge(4, 3,  Resistors[Rmb_skin])},

                CurrSources = new CurrentSource[] {
                new CurrentSource() { Name = "Qcpu", NodeID = 0},
                new CurrentSource() { Name = "Qros", NodeID = 4}},

                OutputNodes = new int[] { 0, 1, 2, 3, 4 }
            };

            return c;
        }
    }
}
