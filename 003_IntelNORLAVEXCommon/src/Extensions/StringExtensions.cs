using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Intel.NORLAVEX.Common.Extensions
{
    /// <summary>
    /// Numbers are read with the invariant culture, the form the data files are written in.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// True for null as well as for "".
        /// </summary>
        public static bool IsEmpty(this string text)
        {
            return string.IsNullOrEmpty(text);
        }

        public static bool IsNumeric(this string text)
        {
            double value;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        public static int ToInteger(this string text)
        {
            return int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        public static uint ToUnsignedInteger(this string text)
        {
            return uint.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        public static double ToDouble(this string text)
        {
            return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// "True"/"False" in any case; anything else, the empty string included, is false.
        /// </summary>
        public static bool ToBoolean(this string text)
        {
            bool value;
            return bool.TryParse(text, out value) && value;
        }

        public static byte[] ToByteArray(this string text, Encoding encoding)
        {
            return encoding.GetBytes(text);
        }

        /// <summary>
        /// With trimAndRemoveEmpty each part is trimmed and empty parts are dropped; otherwise the
        /// parts are kept as they are.
        /// </summary>
        public static string[] SplitOn(this string text, string separator, bool trimAndRemoveEmpty = false)
        {
            var parts = text.Split(new[] { separator }, StringSplitOptions.None);
            return trimAndRemoveEmpty ? parts.Select(part => part.Trim()).Where(part => part.Length > 0).ToArray() : parts;
        }

        public static string[] SplitOn(this string text, char separator, bool trimAndRemoveEmpty = false)
        {
            return text.SplitOn(separator.ToString(), trimAndRemoveEmpty);
        }

        /// <summary>
        /// Comma separated values, trimmed and without empty entries unless asked otherwise.
        /// </summary>
        public static string[] SplitOnComma(this string text, bool trimAndRemoveEmpty = true)
        {
            return text.SplitOn(',', trimAndRemoveEmpty);
        }
    }
}
