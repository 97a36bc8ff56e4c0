/*
 * Small string helpers: PickNewName finds an unused name by numbering one above the highest number
 * found, CompareLists checks two lists for the same items in the same order, and CSVEncode
 * replaces commas so a value stays one CSV field.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Intel.NORLAVEX.Common.Utilities
{
    public static class StringUtils
    {
        public static string PickNewName(IEnumerable<string> existing, string prefix)
        {
            // Adding the prefix to the existing names makes the bare prefix count as taken:
            // existing {"Item3"} with prefix "Item" gives "Item4", and an empty list gives
            // "Item1".
            return PickNewName(existing.Concat(new[] { prefix }), prefix, new Tuple<string, string>(prefix, ""));
        }

        /// <summary>
        /// Two nulls are equal, one null is not; items are compared in order with ordinal string
        /// equality.
        /// </summary>
        public static bool CompareLists(List<string> list1, List<string> list2)
        {
            if ((list1 == null && list2 == null))
            {
                return true;
            }
            if ((list1 == null && list2 != null) || (list1 != null && list2 == null))
            {
                return false;
            }
            if ((list1.Count != list2.Count))
            {
                return false;
            }
            for (var i = 0; (i < list1.Count); i++)
            {
                if ((list1[i] != list2[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns fullname when no existing name equals it; otherwise prefix + (max + 1) + suffix,
        /// where max is the largest unsigned number found between prefix and suffix in the other
        /// names, or 0.
        /// </summary>
        public static string PickNewName(IEnumerable<string> existing, string fullname, Tuple<string, string> prefix_suffix)
        {
            var prefix = prefix_suffix.Item1 == null ? "" : prefix_suffix.Item1;
            var suffix = prefix_suffix.Item2 == null ? "" : prefix_suffix.Item2;
            var baselen = prefix.Length + suffix.Length;

            Boolean namato = false;
            ulong max = 0;
            foreach (var x in existing)
            {
                if (x == fullname)
                {
                    namato = true;
                }
                else
                {
                    // The length check keeps a non-empty middle: prefix "Run_" and suffix ".csv"
                    // read "12" from "Run_12.csv", while "Run_a.csv" fails to parse and is
                    // skipped.
                    if (x.Length > baselen)
                    {
                        if (!string.IsNullOrEmpty(prefix) && !x.StartsWith(prefix))
                        {
                            continue;
                        }
                        if (!string.IsNullOrEmpty(suffix) && !x.EndsWith(suffix))
                        {
                            continue;
                        }

                        var str = x.Substring(prefix.Length, x.Length - baselen);
                        ulong value;
                        if (ulong.TryParse(str, out value))
                        {
                            max = Math.Max(max, value);
                        }
                    }
                }
            }
            if (!namato)
            {
                return fullname;
            }
            else
            {
                return prefix + (max + 1).ToString() + suffix;
            }
        }

        public static string CSVEncode(string str)
        {
            // Only commas are replaced; quotes and line breaks pass through.
            return str.Replace(',', '_');
        }
    }
}
