/*
 * Sixteen transient trace categories, numbered 0 to 15 in declaration order.
 */
namespace Intel.NORLAVEX.TTC.Enums
{
    /// <summary>
    /// TransientTraceTypeName.Get looks names up by this order, so any reordering or added member
    /// must be matched there.
    /// </summary>
    public enum TransientTraceType
    {
        ThermalSensors,
        FrontSkinPoints,
        BackSkinPoints,
        NoneSkinPoints,
        ThermalSources,
        Sources,
        Ambient,
        ThermalEvents,
        ThresholdEvents,
        Total,
        Processing,
        PeakPower,
        TimeToTPeak,
        SlowVarying,
        MSPausePulse,
        SteadyState
    }
}
