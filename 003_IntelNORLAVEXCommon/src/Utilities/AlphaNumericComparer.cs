/*
 * Orders strings naturally: each string is split into runs of ASCII digits and runs of other
 * characters, and the runs are compared pairwise, digit runs by numeric value, so "file2" sorts
 * before "file10". Compare walks both run lists in step and returns at the first unequal pair; if
 * all shared runs are equal, the shorter string sorts first.
 */
using System;
using System.Collections.Generic;

namespace Intel.NORLAVEX.Common.Utilities
{
    public class AlphaNumericComparer : IComparer<string>
    {
        private enum Type
        {
            TYPE_EMPTY,
            TYPE_STRING,
            TYPE_NUM
        };

        private struct StringPart
        {
            public Type type;
            public int from;
            public int to;
        };

        private int compareStringPart(StringPart part1, string string1, StringPart part2, string string2)
        {
            // empty
            if (part1.type == Type.TYPE_EMPTY)
            {
                if (part2.type == Type.TYPE_EMPTY)
                    return 0;
                return -1;
            }
            if (part2.type == Type.TYPE_EMPTY)
                return 1;
            // part.to is inclusive, hence the +1 in the length.
            var temp1 = string1.Substring(part1.from, part1.to - part1.from + 1);
            var temp2 = string2.Substring(part2.from, part2.to - part2.from + 1);
            // string
            if (part1.type == Type.TYPE_STRING || part2.type == Type.TYPE_STRING)
                return string.Compare(temp1, temp2);

            // numbers
            var n1 = Convert.ToInt64(temp1);
            var n2 = Convert.ToInt64(temp2);
            if (n1 == n2)
                return 0;
            return n1 > n2 ? 1 : -1;
        }

        private List<StringPart> getStringParts(string str)
        {
            List<StringPart> ret = new List<StringPart>();
            int i = 0, max = str.Length;
            // An empty string becomes a single TYPE_EMPTY part, which sorts before any non-empty
            // part.
            if (str.Length == 0)
            {
                StringPart empty;
                empty.from = 0;
                empty.to = 0;
                empty.type = Type.TYPE_EMPTY;
                ret.Add(empty);
                return ret;
            }
            var part = new StringPart();
            while (i != str.Length)
            {
                Type type;
                if (str[i] >= '0' && str[i] <= '9')
                    type = Type.TYPE_NUM;
                else
                    type = Type.TYPE_STRING;
                // A new StringPart has type TYPE_EMPTY, so without this the first character would
                // push an empty part.
                if (i == 0)
                    part.type = type;
                // "ab12c" gives parts [0..1 text], [2..3 number], [4..4 text].
                if (type != part.type)
                {
                    ret.Add(part);
                    part.from = i;
                    part.type = type;
                }
                part.to = i;
                ++i;
            }
            ret.Add(part);

            return ret;
        }

        public int Compare(string left, string right)
        {
            List<StringPart> leftParts = getStringParts(left);
            List<StringPart> rightParts = getStringParts(right);
            var max = Math.Min(leftParts.Count, rightParts.Count);
            for (var i = 0; i < max; i++)
            {
                var r = compareStringPart(leftParts[i], left, rightParts[i], right);
                if (r != 0) return r;
            }
            // short string always comes above longer ones
            if (left.Length == right.Length) return 0;
            return (left.Length < right.Length) ? -1 : 1;
        }
    }
}
