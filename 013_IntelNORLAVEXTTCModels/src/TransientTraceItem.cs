/*
 * Describes one trace in the results view, including whether it is checked against a threshold and
 * at what value. Every new item takes the next threshold style index from a static counter shared
 * by all items. The counter wraps at the length of Constants.ThresholdScatterStyleNames; with
 * three names, items get 0, 1, 2, 0. Changing IsCheckingThreshold or ThresholdValue raises
 * ThresholdStateChanged only when the stored value actually differs.
 */
using Intel.NORLAVEX.Common;
using System;

namespace Intel.NORLAVEX.TTC.Models
{
    public class TransientTraceItem : Intel.NORLAVEX.Common.Models.ObservableObject
    {
        private static int _nextThresholdStyleIndex = 0;

        public string Name { get; set; }
        public string SeriesTitle { get; set; }
        public Enums.TransientTraceType TraceType { get; set; }
        public Interfaces.Results.ICalculatedResults CalculatedResults { get; set; }
        public Interfaces.LineStyle LineStyle { get; set; }
        public Interfaces.ScatterStyle ScatterStyle { get; set; }

        private bool _isCheckingThreshold;
        private double _thresholdValue;
        public int ThresholdStyle { get; set; }

        public TransientTraceItem()
        {
            ThresholdStyle = _nextThresholdStyleIndex;
            _nextThresholdStyleIndex = (_nextThresholdStyleIndex + 1) % Constants.ThresholdScatterStyleNames.Length;
        }

        /// <summary>
        /// A public delegate field rather than an event, so holders can assign or invoke it
        /// directly.
        /// </summary>
        public ThresholdStateChangedHandler ThresholdStateChanged;

        public bool IsCheckingThreshold
        {
            get { return _isCheckingThreshold; }
            set { if (_isCheckingThreshold != value) { _isCheckingThreshold = value; NotifyThresholdStateChanged(); } }
        }

        public double ThresholdValue
        {
            get { return _thresholdValue; }
            // Any difference larger than double.Epsilon counts as a change; setting the same value
            // again raises nothing.
            set { if (Math.Abs(_thresholdValue - value) > double.Epsilon) { _thresholdValue = value; NotifyThresholdStateChanged(); } }
        }

        protected void NotifyThresholdStateChanged()
        {
            // The handler is copied to a local before the null check, so it cannot become null
            // between the check and the call.
            ThresholdStateChangedHandler handler = ThresholdStateChanged;

            if (handler != null)
            {
                var args = new ThresholdStateChangedEventArgs();
                handler(this, args);
            }
        }
    }
}
