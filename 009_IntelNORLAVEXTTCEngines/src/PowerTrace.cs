/*
 * Holds one source's power in watts and the time at which that power started.
 */
using System;

namespace Intel.NORLAVEX.TTC.Engines
{
    class PowerTrace
    {
        public String SourceName { get; set; }
        /// <summary>
        /// In watts
        /// </summary>
        public double Power { get; set; }
        public double TimeStarted { get; set; }
    }
}
