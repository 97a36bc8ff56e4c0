namespace Intel.NORLAVEX.TTC.Models.PowerEnvelope
{
    /// <summary>
    /// Used to store information about outputed parameters for the power envelope.
    /// User parameters are parameters edited by the user in the user interface 
    ///     (ex. not DPEG or DPPM parameters)
    /// RawValue is the raw value of the parameter while sweeping 
    /// </summary>
    public class EnvelopeParameter
    {
        /// <summary>
        /// Display name of the parameter in the envelope output.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Name of the user-edited parameter; blank for DPEG or DPPM parameters.
        /// </summary>
        public string UserParameter { get; set; }
        public string RawValueParameter { get; set; }

    }
}
