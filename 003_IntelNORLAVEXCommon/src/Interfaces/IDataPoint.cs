/*
 * Contract for a point with tooltip text, double X and Y values, and a Copy method.
 */
namespace Intel.NORLAVEX.Common.Interfaces
{
    public interface IDataPoint
    {
        string ToolTip { get; set; }
        double XValue { get; set; }
        double YValue { get; set; }

        IDataPoint Copy();
    }
}
