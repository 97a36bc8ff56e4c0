/*
 * Declares the delegate types for trace selection, threshold state and results trace display
 * events, each taking a sender and its own event-args class.
 */
using Intel.NORLAVEX.TTC.Enums;
using Intel.NORLAVEX.TTC.Interfaces.Results;

namespace Intel.NORLAVEX.TTC.Models
{
    public delegate void TransientTraceIsSelectedChangedHandler(object sender, TransientTraceIsSelectedChangedEventArgs args);
    public delegate void ThresholdStateChangedHandler(object sender, ThresholdStateChangedEventArgs args);
    public delegate void ResultsTraceDisplayActivatedHandler(object sender, ResultsTraceDisplayActivatedEventArgs args);
}
