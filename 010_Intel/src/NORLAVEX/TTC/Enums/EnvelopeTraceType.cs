/*
 * Names three envelope traces: sustained and threshold operation temperatures, and time to
 * threshold.
 */
namespace Intel.NORLAVEX.TTC.Enums
{
    public enum EnvelopeTraceType
    {
        SustainedOperationTemperature,
        ThresholdOperationTemperature,
        TimeToThreshold
    }
}
