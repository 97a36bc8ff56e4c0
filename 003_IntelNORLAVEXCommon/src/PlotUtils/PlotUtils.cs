/*
 * Holds linear interpolation for plot data.
 */
namespace Intel.NORLAVEX.Common.PlotUtils
{
    using System.Windows;
    using OxyPlot;
    using OxyPlot.Wpf;
    using Intel.NORLAVEX.Common.Extensions;

    /// <summary>
    /// Utils that help us managing plot data.
    /// </summary>
    public static class PlotUtils
    {
        #region Public static methods
        /// <summary>
        /// Interpolates, or extrapolates beyond the bounds, along the line through (x0,y0) and
        /// (x1,y1). For example, x=2, x0=0, x1=4, y0=10 and y1=20 gives 10+2·10/4=15.
        /// </summary>
        public static double LinearInterpolate(double x, double x0, double x1, double y0, double y1)
        {
            // Equal x bounds would divide by zero, so the midpoint of y0 and y1 is returned
            // instead.
            if (x1 - x0 == 0)
            {
                return (y0 + y1) / 2;
            }
            return y0 + ((x - x0) * (y1 - y0) / (x1 - x0));
        }
        #endregion
    }
}
