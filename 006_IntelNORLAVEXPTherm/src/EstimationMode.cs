namespace Intel.NORLAVEX.PTherm
{
    /// <summary>
    /// Where the estimation takes its traces from. The names are written into the settings file.
    /// </summary>
    public enum EstimationMode
    {
        /// <summary>Measured traces: the *.csv files of the input folder.</summary>
        ESTIMATE_USING_DATA,
        /// <summary>Traces simulated from the use cases of the project platform.</summary>
        ESTIMATE_USING_PLATFORM
    }
}
