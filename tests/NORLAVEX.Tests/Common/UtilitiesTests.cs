using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Intel.NORLAVEX.Common.Extensions;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.TTC.Matlab;
using Xunit;

namespace NORLAVEX.Tests.Common
{
    public class UtilitiesTests
    {
        [Fact]
        public void CompositeMenuListsGroupsByPriorityAndFollowsThem()
        {
            var composite = new SortedCompositeCollection();
            var resets = 0;
            composite.CollectionChanged += (sender, e) => resets += e.Action == NotifyCollectionChangedAction.Reset ? 1 : 0;
            var low = new ObservableCollection<string> { "Exit" };
            var high = new[] { "New", "Open" };

            composite.Add(low, 2000);
            composite.Add(high, 0);
            low.Add("Recent");

            Assert.Equal(new[] { "New", "Open", "Exit", "Recent" }, composite.Cast<string>());
            Assert.Equal(3, resets);

            composite.Remove(low);
            low.Add("Ignored");

            Assert.Equal(new[] { "New", "Open" }, composite.Cast<string>());
            Assert.Equal(4, resets);
        }

        [Fact]
        public void ApplyStopsAtBreakAndNullableSumPropagatesNull()
        {
            var seen = new[] { 1, 2, 3 }.ToList();
            var visited = 0;
            seen.Apply(item => { visited++; return item == 2 ? ApplyAction.Break : ApplyAction.Continue; });

            Assert.Equal(2, visited);
            Assert.Equal(3.0, EnumerableExtensions.Sum(new double?[] { 1, 2 }, value => value));
            Assert.Null(EnumerableExtensions.Sum(new double?[] { 1, null }, value => value));
        }

        [Fact]
        public void CurveFitRunsGetAFolderUnderTheUserFolder()
        {
            var run = new CurveFitResultsDirectory();
            try
            {
                Assert.True(run.DirectoryInfoHandle.Exists);
                Assert.Equal(FileUtilities.GetUserFolder("Curve Fitting Runs"), Path.GetDirectoryName(run.DirectoryName));
            }
            finally
            {
                Directory.Delete(run.DirectoryName);
            }
        }
    }
}
