/*
 * Lists the two map orientations, portrait and landscape.
 */
namespace Intel.NORLAVEX.TTC.Models.PlatformEditor
{
    public enum MapOrientation
    {
        Portrait,
        Landscape
    }
}
