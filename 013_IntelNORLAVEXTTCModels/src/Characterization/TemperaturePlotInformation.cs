/*
 * Describes the platform size and the front and back sampling grids for a temperature plot: an
 * offset, an interval and a point count on each axis. HasFrontGridInfo and HasBackGridInfo report
 * whether a side's grid can be laid out. They require a positive platform size, positive counts
 * and positive intervals. Offsets are never checked, so zero or negative offsets are accepted.
 */
using Intel.NORLAVEX.TTC.Interfaces.Characterization;

namespace Intel.NORLAVEX.TTC.Models.Characterization
{
    public class TemperaturePlotInformation : ITemperaturePlotInformation
    {
        /// <summary>
        /// A value must exceed 0.0001 to count as set, so zero, negative values and tiny values
        /// such as 0.00005 all fail.
        /// </summary>
        private const double EPSILON = 0.0001;

        public double PlatformWidth { get; set; }
        public double PlatformHeight { get; set; }
        public double FrontXOffset { get; set; }
        public double FrontYOffset { get; set; }
        public double FrontXInterval { get; set; }
        public double FrontYInterval { get; set; }
        public int FrontWidthCount { get; set; }
        public int FrontHeightCount { get; set; }
        public double BackXOffset { get; set; }
        public double BackYOffset { get; set; }
        public double BackXInterval { get; set; }
        public double BackYInterval { get; set; }
        public int BackHeightCount { get; set; }
        public int BackWidthCount { get; set; }

        public bool HasFrontGridInfo()
        {
            // Every condition must hold. For example, width 10, height 5, counts 4 and 3, and
            // intervals 2.5 and 1.6 give true, but a FrontYInterval of 0 gives false regardless of
            // the rest.
            var hasGridInfo = PlatformWidth > EPSILON;
            hasGridInfo = hasGridInfo && PlatformHeight > EPSILON;
            hasGridInfo = hasGridInfo && FrontWidthCount > 0;
            hasGridInfo = hasGridInfo && FrontHeightCount > 0;
            hasGridInfo = hasGridInfo && FrontXInterval > EPSILON;
            hasGridInfo = hasGridInfo && FrontYInterval > EPSILON;

            return hasGridInfo;
        }

        public bool HasBackGridInfo()
        {
            // Uses the same PlatformWidth and PlatformHeight tests as the front check, so a zero
            // platform size disables both sides.
            var hasGridInfo = PlatformWidth > EPSILON;
            hasGridInfo = hasGridInfo && PlatformHeight > EPSILON;
            hasGridInfo = hasGridInfo && BackWidthCount > 0;
            hasGridInfo = hasGridInfo && BackHeightCount > 0;
            hasGridInfo = hasGridInfo && BackXInterval > EPSILON;
            hasGridInfo = hasGridInfo && BackYInterval > EPSILON;

            return hasGridInfo;
        }
    }
}
