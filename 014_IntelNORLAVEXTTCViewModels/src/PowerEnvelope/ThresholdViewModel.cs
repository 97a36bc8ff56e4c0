using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.TTC.Models.PowerEnvelope;

namespace Intel.NORLAVEX.TTC.ViewModels.PowerEnvelope
{
    /// <summary>
    /// One row of the sensor thresholds: the trace whose time-to-threshold is swept and the
    /// temperature it must stay under.
    /// </summary>
    public class ThresholdViewModel : ObservableObject
    {
        /// <summary>
        /// Used by the grid for its new-item row.
        /// </summary>
        public ThresholdViewModel()
            : this(new PowerEnvelopeSensorInformation())
        {
        }

        public ThresholdViewModel(PowerEnvelopeSensorInformation model)
        {
            Model = model;
        }

        /// <summary>
        /// The settings entry this row edits.
        /// </summary>
        public PowerEnvelopeSensorInformation Model { get; protected set; }

        public string ThresholdName
        {
            get { return Model.SensorName; }
            set
            {
                if (Model.SensorName != value)
                {
                    Model.SensorName = value;
                    NotifyPropertyChanged("ThresholdName");
                }
            }
        }

        public double Threshold
        {
            get { return Model.Threshold; }
            set
            {
                if (Model.Threshold != value)
                {
                    Model.Threshold = value;
                    NotifyPropertyChanged("Threshold");
                }
            }
        }
    }
}
