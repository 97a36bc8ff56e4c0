/*
 * An axis type that adds nothing to BasicAxis, with an empty constructor.
 */
namespace Intel.NORLAVEX.Common.PlotUtils
{
    public class LogarithmicAxis : BasicAxis
    {
        public LogarithmicAxis()
        {
        }
    }
}
