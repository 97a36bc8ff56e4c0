/*
 * Holds a sensor name paired with a numeric threshold value.
 */
namespace Intel.NORLAVEX.TTC.Models.PowerEnvelope
{
    public class PowerEnvelopeSensorInformation
    {
        public string SensorName { get; set; }
        public double Threshold { get; set; }
    }
}
