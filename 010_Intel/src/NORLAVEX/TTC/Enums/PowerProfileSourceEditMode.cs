/*
 * Lists the ways a power profile source can be edited, ending with Disabled.
 */
namespace Intel.NORLAVEX.TTC.Enums
{
    public enum PowerProfileSourceEditMode
    {
        PresetValue,
        UserOptions,
        ValueRange,
        DutyCycle,
        Disabled
    }
}
