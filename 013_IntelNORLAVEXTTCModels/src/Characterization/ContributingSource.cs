using Intel.NORLAVEX.TTC.Interfaces.Characterization;

namespace Intel.NORLAVEX.TTC.Models.Characterization
{
    /// <summary>
    /// One term of a dependent source's sum, pairing a source name with its weight.
    /// </summary>
    public class ContributingSource : IContributingSource
    {
        /// <summary>
        /// The name of the source.
        /// </summary>
        public string SourceName { get; set; }

        /// <summary>
        /// The coefficient of this power source.
        /// </summary>
        public double Coef { get; set; }
    }
}
