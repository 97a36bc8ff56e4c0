/*
 * Forwards feature reports and the exit code to the native object in diamondCpp. Each method does
 * nothing once diamondCpp is null, and aeo destroys that object and then sets it to null.
 */
namespace diamond_dotnet
{
    public partial class DiamondCsBridge
    {
        public unsafe void reportFeature(string feature)
        {
            if (diamondCpp != null)
            {
                Module1.reportFeature(diamondCpp, feature);
            }
        }

        public unsafe void logEnd(int exitCode)
        {
            if (diamondCpp != null)
            {
                Module1.logEnd(diamondCpp, exitCode);
            }
        }

        private unsafe void aeo()
        {
            if (diamondCpp != null)
            {
                Module1.destroy(diamondCpp);
                // Clearing the pointer makes later calls, and a second aeo, do nothing instead of
                // touching a destroyed object.
                diamondCpp = null;
            }
        }
    }
}
