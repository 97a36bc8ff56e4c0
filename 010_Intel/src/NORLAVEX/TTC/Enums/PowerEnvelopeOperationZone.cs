/*
 * Lists four power envelope operation zones, ending with Invalid.
 */
namespace Intel.NORLAVEX.TTC.Enums
{
    public enum PowerEnvelopeOperationZone
    {
        Sustained,
        SkinLimited,
        SocLimited,
        Invalid
    }
}
