/*
 * Models a six-node RC network whose eight resistances and six capacitances sit in flat arrays
 * addressed by the integer codes below. The constructor sizes both arrays and callers then fill
 * them by code. ToCircuit reads every slot into a new RCCircuit with named nodes, resistor edges,
 * two current sources and all six nodes as outputs. The label arrays follow the code order, so
 * ResistorNames[Rsys] is "Rsys".
 */
using Intel.NORLAVEX.TTC.Interfaces.RCNetwork;

namespace Intel.NORLAVEX.TTC.Models.RCNetwork
{
    public class FannedRCNetworkModel : IRCNetworkModel
    {
        #region Codes for resistors and capacitors
        public const int Rj_hp = 0;
        public const int Rhp_fin = 1;
        public const int Rfin_skin = 2;
        public const int Rskin_air = 3;
        public const int Rj_mb = 4;
        public const int Rmb_air = 5;
        public const int Rfin_localair = 6;
        public const int Rsys = 7;
        /// <summary>
        /// Each count equals the highest code plus one; a new resistor needs its own code, a larger
        /// NUM_RES, a label at the same position and an edge in ToCircuit.
        /// </summary>
        public const int NUM_RES = 8;

        public const int Cj = 0;
        public const int Chp = 1;
        public const int Cfin = 2;
        public const int Cskin = 3;
        public const int Cmb = 4;
        public const int Cros = 5;
        public const int NUM_CAPS = 6;
        #endregion

        /// <summary>
        /// Replacement arrays need at least NUM_RES and NUM_CAPS entries, because ToCircuit reads
        /// Resistors[7] and Capacitors[5] and throws IndexOutOfRangeException on shorter arrays.
        /// </summary>
        public double[] Resistors { get; set; }
        public double[] Capacitors { get; set; }

        public string[] ResistorNames { get { return _ResistorNames; } }
        public string[] CapacitorNames { get { return _CapacitorNames; } }

        /// <summary>
        /// These arrays are static, so every instance returns the same objects and changing one
        /// element shows up in all instances.
        /// </summary>
        protected static string[] _ResistorNames = { "Rj-hp", "Rhp-fin", "Rfin-skin", "Rskin-air", "Rj-mb", "Rmb-air", "Rfin-localair", "Rsys" };
        protected static string[] _CapacitorNames = { "Cj", "Chp", "Cfin", "Cskin", "Cmb", "Cros" };

        public FannedRCNetworkModel()
        {
            this.Resistors = new double[NUM_RES];
            this.Capacitors = new double[NUM_CAPS];
        }

        /// <summary>
        /// Creates a new circuit on each call from whatever the two arrays hold at that moment.
        /// </summary>
        public IRCCircuit ToCircuit()
        {
            // Node IDs match their position in Nodes and the capacitor code they read, so
            // Tlocalair (5) takes Capacitors[Cros]. Three edges end at -999, which is none of the
            // node IDs: Rskin_air from Tskin, Rmb_air from Tmb and Rsys from Tlocalair. Tfin links
            // to both Tskin and Tlocalair. Unlike in the fanless network, Tmb has no edge to
            // Tskin. Qcpu enters at Tj (0), and Qros enters at Tlocalair (5) rather than at Tmb.
            RCCircuit c = new RCCircuit()
            {
                Nodes = new CircuitNode[] { 
                new CircuitNode() { Name = "Tj", ID = 0, Capacitance = this.Capacitors[Cj] },       //0
                new CircuitNode() { Name = "Thp", ID = 1, Capacitance = this.Capacitors[Chp]  },    //1
                new CircuitNode() { Name = "Tfin", ID = 2, Capacitance = this.Capacitors[Cfin]  },  //2
                new CircuitNode() { Name = "Tskin", ID = 3, Capacitance = this.Capacitors[Cskin]  }, //3
                new CircuitNode() { Name = "Tmb", ID = 4, Capacitance = Capacitors[Cmb] },              //4
                new CircuitNode() { Name = "Tlocalair", ID = 5, Capacitance = Capacitors[Cros]} //5
                }, //0 TJ
	            //1 THP
	            //2 TFIN
	            //3 TSKIN
	            //4 TMB 
	            // 5 TLOCALAIR

                EdgeResistances = new ResistorEdge[]{
                new ResistorEdge(0, 1,  Resistors[Rj_hp]),                   //0
	            new ResistorEdge(1, 2,  Resistors[Rhp_fin]),               //1
	            new ResistorEdge(2, 3,  Resistors[Rfin_skin]),           //2
	            new ResistorEdge(3, -999,  Resistors[Rskin_air]),           //3- skin to system          
	            new ResistorEdge(0, 4,  Resistors[Rj_mb]),                   //4
	            new ResistorEdge(4, -999,  Resistors[Rmb_air]),                //5
	            new ResistorEdge(2, 5,  Resistors[Rfin_localair]),   //6 FIN TO localair
                new ResistorEdge(5, -999, Resistors[Rsys]), //7 LOCALAIR to SYSTEM  
                },

                CurrSources = new CurrentSource[] {
                new CurrentSource() { Name = "Qcpu", NodeID = 0},
                new CurrentSource() { Name = "Qros", NodeID = 5} 
                },

                OutputNodes = new int[] { 0,
                                          1,
                                          2,
                                          3,
                                          4,
                                          5 }
            };

            return c;
        }
    }
}
