namespace Intel.NORLAVEX.Common.PlotUtils
{
    /// <summary>
    /// Adds nothing to BasicAxis; OxyPlotAdapter maps it to an OxyPlot linear axis.
    /// </summary>
    public class LinearAxis : BasicAxis
    {
    }
}
