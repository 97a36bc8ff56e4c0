using System;

namespace ExtensionMethods
{
    /// <summary>
    ///  Public extensions 
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        ///  Convert string to integer 
        /// </summary>
        public static int ToInt(this string InputData)
        {
            int result;
            // TryParse sets result to 0 on null, empty or non-numeric text and on values outside
            // the int range, so "abc" gives 0.
            int.TryParse(InputData, out result);
            return result;
        }

        /// <summary>
        ///  Convert string to double
        /// </summary>
        public static double ToDouble(this string InputData)
        {
            double result;
            // Parsing uses the current culture, so "1,5" may give 1.5 or 15 depending on locale;
            // failure gives 0.
            double.TryParse(InputData, out result);
            return result;
        }
    }
}
