/*
 * Filters objects by a wildcard pattern. Setting Filter compiles the pattern into a
 * case-insensitive regex, and IsMatch turns each object into text through Converter, which
 * defaults to WPFUtils.GetTextFrom, before testing it.
 */
using System;
using System.Text.RegularExpressions;

namespace Intel.NORLAVEX.Common.Utilities
{
    class SimpleFilter
    {
        private Regex mRegex;

        public delegate string ConverterType(object obj);
        public ConverterType Converter { get; set; }

        public string Filter
        {
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    mRegex = null;
                }
                else
                {                    
                    // Escaping makes every character literal, then the escaped * becomes .* and
                    // the escaped ? becomes one-character dot. The regex is unanchored, so "ab*"
                    // also matches "xaby".
                    mRegex = new Regex(Regex.Escape(value).Replace(@"\*", ".*").Replace(@"\?", "."), RegexOptions.IgnoreCase);
                }
            }
        }

        public SimpleFilter()
        {
            this.Converter = new ConverterType(WPFUtils.GetTextFrom);
        }

        public bool IsMatch(object obj)
        {
            if (mRegex == null)
            {
                // No filter, always match
                return true;
            }
            string text = Converter.Invoke(obj);
            // Objects that yield no text pass the filter instead of being dropped.
            if (string.IsNullOrEmpty(text))
            {
                return true;
            }
            return mRegex.IsMatch(text);
        }
    }
}
