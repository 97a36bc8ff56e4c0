/*
 * An exception that carries no message or data; only its type conveys the failure.
 */
using System;

namespace Intel.NORLAVEX.TTC.Models.PowerEnvelope
{
    public class SustainableTemperatureNotFoundException : Exception
    {
        public SustainableTemperatureNotFoundException()
            : base()
        {

        }
    }
}
