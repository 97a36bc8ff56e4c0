/*
 * Event arguments with no data, raised when a trace's threshold settings change.
 */
using System;

namespace Intel.NORLAVEX.TTC.Models
{
    public class ThresholdStateChangedEventArgs : EventArgs
    {
        public ThresholdStateChangedEventArgs() { }
    }
}
