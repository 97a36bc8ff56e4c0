/*
 * Three outcomes for time-to results: below threshold, all zero, or present.
 */
namespace Intel.NORLAVEX.TTC.Models.PowerEnvelope
{
    public enum TimeToResultsType
    {
        ResultsBelowThreshold,
        AllZeroTimeTo,
        ResultsExist
    }
}
