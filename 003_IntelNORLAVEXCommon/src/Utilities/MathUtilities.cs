/*
 * Greatest common divisor by Euclid's remainder loop: GCD(12, 18) steps through (18, 12), (12, 6),
 * (6, 0) and returns 6.
 */
namespace Intel.NORLAVEX.Common.Utilities
{
    public static class MathUtilities
    {
        static public uint GCD(uint a, uint b)
        {
            while (b != 0)
            {
                uint t = a % b;
                a = b;
                b = t;
            }
            return a;
        }
    }
}
