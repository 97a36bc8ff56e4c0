namespace Intel.NORLAVEX.PowerBoss.Model
{
    using System.ComponentModel;

    /// <summary>
    /// Filter types
    /// </summary>
    public enum FilterType
    {
        /// <summary>
        /// None Filter
        /// </summary>
        [Description("None")] NONE,

        /// <summary>
        /// SMA Filter
        /// </summary>
        [Description("Simple moving average")] SMA,

        /// <summary>
        /// EMA Filter
        /// </summary>
        [Description("Exponential moving average")] RECURSIVE
    }

    /// <summary>
    /// SensorSolutions
    /// </summary>
    public enum SolutionMethod
    {
        /// <summary>
        /// Single sensor solution.
        /// </summary>
        [Description("Single sensor")] SINGLE,

        /// <summary>
        /// Multiple sensor solution.
        /// </summary>
        [Description("Multi-sensor")] MULTIPLE
    }
}
