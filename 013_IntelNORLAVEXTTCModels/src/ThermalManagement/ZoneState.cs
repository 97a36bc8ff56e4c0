using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement;
using System;
using System.Collections.Generic;

namespace Intel.NORLAVEX.TTC.Models.ThermalManagement
{
    /// <summary>
    /// Represent a zone thermal policy
    /// </summary>
    public class ZoneState : IZoneState, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets the zone name
        /// </summary>
        public string Name { get; set; }

        private double mPollDelay;
        /// <summary>
        /// Gets or sets the polling delay of the zone state in ms
        /// </summary>
        public double PollDelay
        {
            get
            {
                return mPollDelay;
            }
            set
            {
                // Zero, negative and NaN values fail this test and are silently dropped, so the
                // previous delay stays in force; positive infinity is accepted.
                if (value > 0)
                {
                    mPollDelay = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a list of the requested states for the zone devices
        /// </summary>
        public List<DeviceStatePair> DevicesStates { get; set; }

        /// <summary>
        /// Gets or sets a list of sensor names, and their requested threshold
        /// </summary>
        public List<SensorThresholdPair> SensorsThresholds { get; set; }

        /// <summary>
        /// Initializes a new instance of ZoneState
        /// </summary>
        public ZoneState()
        {
            // This goes through the setter, so a non-positive default would leave the delay at 0.
            this.PollDelay = Constants.DEFAULT_POLL_DELAY;
            // Lists start empty so Add and Remove work on a new instance.
            this.SensorsThresholds = new List<SensorThresholdPair>();
            this.DevicesStates = new List<DeviceStatePair>();
        }


        /// <summary>
        /// Occurs when a property changes
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Notify a property changed
        /// </summary>
        /// <param name="propertyName">The name of the changed property</param>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Add sensor to list of sensors with the default threshold
        /// </summary>
        /// <param name="sensor"></param>
        public void AddSensorThreshold(String sensor)
        {
            // Duplicates are not checked, so adding a sensor twice gives two pairs, which
            // RemoveSensorThreshold later removes together.
            SensorsThresholds.Add(new SensorThresholdPair(sensor, Constants.DEFAULT_THRESHOLD));
        }

        /// <summary>
        /// Remove all thresholds of the given sensor
        /// </summary>
        /// <param name="sensor"></param>
        public void RemoveSensorThreshold(string sensor)
        {
            // Matching is exact and case-sensitive; an unknown sensor leaves the list unchanged.
            SensorsThresholds.RemoveAll(x => x.Sensor == sensor);
        }

    }
}
