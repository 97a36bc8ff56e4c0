/*
 * Holds a sensor's name, its threshold and its sample period, with defaults of 40 and 10 taken
 * from Constants. DPTFThermalPolicy.Validate rejects a sample period at or below zero.
 */
using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement.DPTF;

namespace Intel.NORLAVEX.TTC.Models.ThermalManagement.DPTF
{
    public class SensorInformation : ISensorInformation
    {
        #region Properties

        public string Name { get; set; }

        public double Threshold { get; set; }

        public double SamplePeriod { get; set; }

        #endregion

        #region Constructors

        public SensorInformation()
        {
            SamplePeriod = Constants.DEFAULT_POLL_DELAY;
            Threshold = Constants.DEFAULT_THRESHOLD;
        }

        #endregion

        #region Methods

        public override string ToString()
        {
            return Name;
        }

        #endregion
    }
}
