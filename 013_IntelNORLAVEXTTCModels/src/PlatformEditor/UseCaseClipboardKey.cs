/*
 * Pairs a source name with a use-case name as a comparable key, and builds table rows from
 * per-use-case text lists. Row zero carries the source name in its first cell, later rows leave it
 * empty, and each use case fills one column, padded with empty strings past the end of its list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Intel.NORLAVEX.TTC.Models.PlatformEditor
{
    public class UseCaseClipboardKey
    {
        public readonly string SourceName;

        public readonly string UseCaseName;

        public UseCaseClipboardKey(string srcName, string ucName) { SourceName = srcName; UseCaseName = ucName; }

        public override string ToString() { return string.Format("ClipboardKey: {0}+{1}", SourceName, UseCaseName); }

        public class EqualityComparer : IEqualityComparer<UseCaseClipboardKey>
        {
            /// <summary>
            /// Both names must match under invariant-culture comparison; a null key or name throws.
            /// </summary>
            public bool Equals(UseCaseClipboardKey x, UseCaseClipboardKey y) { return x.SourceName.Equals(y.SourceName, StringComparison.InvariantCulture) && x.UseCaseName.Equals(y.UseCaseName, StringComparison.InvariantCulture); }
            public int GetHashCode(UseCaseClipboardKey key) { return key.SourceName.GetHashCode() ^ key.UseCaseName.GetHashCode(); }
        }
    }

    internal class RowAccumulator
    {
        public Dictionary<string, List<string>> useCaseTexts = new Dictionary<string, List<string>>();

        public string SourceName;

        public List<string> UseCaseNames;

        public RowAccumulator(string srcName, List<string> useCaseNames) { SourceName = srcName; UseCaseNames = useCaseNames; }

        /// <summary>
        /// Adding the same use-case name again replaces its earlier text.
        /// </summary>
        public void AddUseCase(string useCaseName, List<string> useCaseText) { useCaseTexts[useCaseName] = useCaseText; }

        public List<List<string>> ToStrings()
        {
            // The extra 1 keeps one row when there are no lists or all are empty; lists of 3 and 1
            // items give 3 rows.
            int nRows = Enumerable.Concat(from t in useCaseTexts.Values select t.Count, new[] { 1 }).Max();  // nRows >= 1 regardless
            var ret = new List<List<string>>();

            for (int row = 0; row < nRows; ++row)
            {
                var line = new List<string> { (row == 0 ? SourceName : "") };
                // Columns follow UseCaseNames order, and each listed name must have been added
                // through AddUseCase, or the lookup throws.
                line.AddRange(UseCaseNames.Select(uc => row < useCaseTexts[uc].Count ? useCaseTexts[uc].ElementAt(row) : ""));
                ret.Add(line);
            }
            return ret;
        }
    }
}
