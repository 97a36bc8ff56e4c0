/*
 * Selects the numerical model order: first, third or sixth.
 */
namespace Intel.NORLAVEX.TTC.Enums
{
    public enum NumericalModelType
    {
        FirstOrder,
        ThirdOrder,
        SixthOrder
    }
}
