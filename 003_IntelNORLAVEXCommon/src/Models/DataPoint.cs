using Intel.NORLAVEX.Common.Interfaces;

namespace Intel.NORLAVEX.Common.Models
{
    /// <summary>
    /// A chart point with its tooltip. The parameterless constructor lets XmlSerializer restore
    /// saved points.
    /// </summary>
    public class DataPoint : IDataPoint
    {
        public DataPoint()
        {
        }

        public DataPoint(double x, double y, string toolTip = null)
        {
            XValue = x;
            YValue = y;
            ToolTip = toolTip;
        }

        public string ToolTip { get; set; }
        public double XValue { get; set; }
        public double YValue { get; set; }

        public IDataPoint Copy()
        {
            return new DataPoint(XValue, YValue, ToolTip);
        }
    }
}
