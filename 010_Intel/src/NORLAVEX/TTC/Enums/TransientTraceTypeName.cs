/*
 * Turns a TransientTraceType into its display string by indexing a name array with the enum's
 * integer value.
 */
using Intel.NORLAVEX.TTC.Enums;


namespace Intel.NORLAVEX.TTC.Enums
{
    public static class TransientTraceTypeName
    {
        /// <summary>
        /// Entries must match the enum's member order one for one.
        /// </summary>
        private static string[] names = { "ThermalSensors", "FrontSkinPoints", "BackSkinPoints", "NoneSkinPoints", "ThermalSources", "Sources", "Ambient", "ThermalEvents", "ThresholdEvents", "Total", "Processing", "PeakPower", "TimeToTPeak", "SlowVarying", "MSPausePulse", "SteadyState" };

        public static string Get(TransientTraceType type)
        {
            // SteadyState casts to 15, giving "SteadyState"; a value such as
            // (TransientTraceType)16 throws IndexOutOfRangeException.
            return names[(int)type];
        }
    }
}
