using System.IO;
using System.Xml;
using Intel.NORLAVEX.Framework.DocumentModel;
using Intel.NORLAVEX.Framework.DocumentModel.DataModel;
using Xunit;

namespace NORLAVEX.Tests.PTherm
{
    public class HotspotEstimationTests
    {
        /// <summary>
        /// An estimation folder read back from the workspace file finds its results file again,
        /// as PThermModule registers the item types.
        /// </summary>
        [Fact]
        public void ReloadedEstimationFindsItsResultsFile()
        {
            IWorkspaceItemFactory.Register(HotspotEstimationResults.ITEM_TYPE, typeof(HotspotEstimationResults));
            var dir = EstimationTests.NewFolder();
            var estimation = new HotspotEstimation() { FullPath = dir };
            estimation.OnPThermResultsReady();

            var reloaded = new HotspotEstimation();
            reloaded.Deserialize(estimation.Serialize(new XmlDocument()));

            Assert.Equal(Path.Combine(dir, "Results.pthermresults"), reloaded.Results.FullPath);
        }
    }
}
