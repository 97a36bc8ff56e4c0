/*
 * Maps between a list of strings and their positions in a Reference list for a WPF binding.
 * Convert turns each string into its index in Reference, and ConvertBack turns each index into the
 * string at that position. The instance methods check the input type, create an empty Reference if
 * none is set, and pass the work to the static overloads, which can also be called directly.
 * Strings not found in Reference, and indexes past its end, are dropped, so the output can be
 * shorter than the input.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Intel.NORLAVEX.Common.Converters
{
    public class StringListToIndexList : IValueConverter
    {
        public List<string> Reference { set; get; }

        public object Convert(object value, Type targetType, object parameter
         , CultureInfo culture)
        {
            // Only a value whose runtime type is List<string> passes; a string array or other
            // sequence gives null here and throws below.
            var list = value as List<string>;
            if ((Reference == null))
            {
                Reference = new List<string>();
            }
            if ((list == null))
            {
                throw new Exception("Object must be string collection");
            }

            return Convert(Reference, list);
        }

        public object ConvertBack(object value, Type targetType,
         object parameter, CultureInfo culture)
        {
            var list = value as List<UInt32>;
            if ((Reference == null))
            {
                Reference = new List<string>();
            }

            if ((list == null))
            {
                throw new Exception("Object must be a uint collection");
            }

            return ConvertBack(Reference, list);
        }

        public static List<UInt32> Convert(IEnumerable<string> reference, IEnumerable<string> values)
        {
            var retval = new List<UInt32>();
            var index = 0;
            var referenceArray = reference.ToArray();

            // Finding index referenced for every string in the list
            foreach (var x in values)
            {
                // Array.IndexOf returns the first match, so with duplicates in the reference the
                // lowest index wins: reference {"a","b","a"} and values {"a"} give {0}.
                index = Array.IndexOf(referenceArray, x);
                if ((index >= 0))
                {
                    retval.Add(((UInt32)(index)));
                }
            }
            return retval;
        }

        public static List<string> ConvertBack(IEnumerable<string> reference, IEnumerable<UInt32> indexes)
        {
            var retval = new List<string>();
            var referenceArray = reference.ToArray();
            // Finding string referenced by every index in the list
            foreach (var x in indexes)
            {
                if (x < referenceArray.Length)
                {
                    retval.Add(referenceArray[x]);
                }
            }
            return retval;
        }
    }
}
