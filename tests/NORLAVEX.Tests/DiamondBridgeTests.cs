using diamond_dotnet;
using Xunit;

namespace NORLAVEX.Tests
{
    public class DiamondBridgeTests
    {
        [Fact]
        public void ReportsFeaturesUntilTheSessionEnds()
        {
            using (var bridge = new DiamondCsBridge())
            {
                bridge.reportFeature("TTC");
                bridge.logEnd(0);
                bridge.reportFeature("after end");
            }
        }
    }
}
