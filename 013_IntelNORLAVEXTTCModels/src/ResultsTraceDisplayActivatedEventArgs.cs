/*
 * Event arguments that carry no data for the results trace display activated handler.
 */
using System;

namespace Intel.NORLAVEX.TTC.Models
{
    public class ResultsTraceDisplayActivatedEventArgs : EventArgs
    {
        public ResultsTraceDisplayActivatedEventArgs() { }
    }
}
