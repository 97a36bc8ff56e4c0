/*
 * Names the three kinds of editable source: Thermal, Dependent and Group.
 */
namespace Intel.NORLAVEX.TTC.Enums
{
    public enum EditableSourceType
    {
        Thermal,
        Dependent,
        Group
    }
}
