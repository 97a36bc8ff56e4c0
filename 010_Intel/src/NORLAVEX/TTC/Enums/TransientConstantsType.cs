/*
 * Lists five kinds of transient constants, from thermal resistances to heating.
 */
namespace Intel.NORLAVEX.TTC.Enums
{
    public enum TransientConstantsType
    {
        ThermalResistances,
        TimeConstants,
        ThermalCapacitance,
        Cooling,
        Heating
    }
}
