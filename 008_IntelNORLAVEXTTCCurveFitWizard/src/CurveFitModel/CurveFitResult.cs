namespace Intel.NORLAVEX.TTC.CurveFitWizard.CurveFitModel
{
    /// <summary>
    /// The fitted heating curve of one trace for one source: T(t) = T0 + P * sum_i R_i (1 - exp(-t / tau_i)).
    /// </summary>
    public class CurveFitResult
    {
        public string Source { get; set; }

        public string Trace { get; set; }

        /// <summary>
        /// Thermal resistances R_i, in K/W.
        /// </summary>
        public double[] Resistances { get; set; }

        /// <summary>
        /// Time constants tau_i, in s.
        /// </summary>
        public double[] TimeConstants { get; set; }

        /// <summary>
        /// Root mean square difference between the measured and the fitted curve, in K.
        /// </summary>
        public double RmsError { get; set; }

        public string Summary
        {
            get
            {
                var terms = new string[Resistances.Length];
                for (int i = 0; i < terms.Length; i++)
                    terms[i] = string.Format("R={0:0.###} K/W, tau={1:0.#} s", Resistances[i], TimeConstants[i]);
                return string.Format("{0} / {1}: {2} (rms error {3:0.###} K)", Source, Trace, string.Join("; ", terms), RmsError);
            }
        }
    }
}
