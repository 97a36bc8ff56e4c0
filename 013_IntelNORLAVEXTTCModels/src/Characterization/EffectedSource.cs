using Intel.NORLAVEX.TTC.Interfaces.Characterization;

namespace Intel.NORLAVEX.TTC.Models.Characterization
{
    /// <summary>
    /// Names a target source and the most power that may be given to it.
    /// </summary>
    public class EffectedSource : IEffectedSource
    {
        /// <summary>
        /// The identifier of the source that we're destributing power to.
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// The max power that we should distribute to the source.
        /// </summary>
        public double MaxPower { get; set; }
    }
}
