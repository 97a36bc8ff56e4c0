namespace Intel.NORLAVEX.TTC.Models.Characterization
{
    /// <summary>
    /// This class represents a 2D point.
    /// </summary>
    public class DoublePoint
    {
        /// <summary>
        /// The x value of the point.
        /// </summary>
        public double X;
        
        /// <summary>
        /// The y value of the point.
        /// </summary>
        public double Y;
    }
}
