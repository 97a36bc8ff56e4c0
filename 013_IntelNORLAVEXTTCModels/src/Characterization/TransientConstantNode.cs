using System.Xml.Serialization;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.TTC.Enums;

namespace Intel.NORLAVEX.TTC.Models.Characterization
{
    /// <summary>
    /// A set of up to six coefficients for one source. The named properties and the indexer share
    /// one six-slot array.
    /// </summary>
    public class TransientConstantNode : ITransientConstantNode
    {
        public string Source { get; set; }

        public NumericalModelType Type { get; set; }

        /// <summary>
        /// CoefA to CoefF are the public serialized form of slots 0 to 5. The indexer is skipped by
        /// XmlSerializer, so these properties carry the data.
        /// </summary>
        public double CoefA
        {
            get { return this[0]; }
            set { this[0] = value; }
        }

        public double CoefB
        {
            get { return this[1]; }
            set { this[1] = value; }
        }

        public double CoefC
        {
            get { return this[2]; }
            set { this[2] = value; }
        }

        public double CoefD
        {
            get { return this[3]; }
            set { this[3] = value; }
        }

        public double CoefE
        {
            get { return this[4]; }
            set { this[4] = value; }
        }

        public double CoefF
        {
            get { return this[5]; }
            set { this[5] = value; }
        }

        /// <summary>
        /// The array is always six long, whatever Type says. Count tells how many slots are in use,
        /// not how many exist.
        /// </summary>
        private double[] _Values = new double[6];

        /// <summary>
        /// Any index outside 0 to 5 throws IndexOutOfRangeException.
        /// </summary>
        [XmlIgnore]
        public double this[int i]
        {
            get { return _Values[i]; }
            set { _Values[i] = value; }
        }

        /// <summary>
        /// Quadratic uses 6 coefficients, Linear uses 3 and Constant uses 1. Any other type falls
        /// back to all 6 slots.
        /// </summary>
        [XmlIgnore]
        public int Count
        {
            get
            {
                if (Type == NumericalModelType.SixthOrder)
                {
                    return 6;
                }
                else if (Type == NumericalModelType.ThirdOrder)
                {
                    return 3;
                }
                else if (Type == NumericalModelType.FirstOrder)
                {
                    return 1;
                }
                return _Values.Length;
            }
        }
    }
}
