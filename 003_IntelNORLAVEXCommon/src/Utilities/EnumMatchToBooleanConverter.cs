namespace Intel.NORLAVEX.Common.Utilities
{
    using System;
    using System.Windows.Data;

    /// <summary>
    /// Converter for boolean values in WPF.
    /// </summary>
    public class EnumMatchToBooleanConverter : IValueConverter
    {
        /// <summary>
        /// Converts value to Boolean and returns it.
        /// </summary>
        /// <param name="value">Enum value.</param>
        /// <param name="targetType">The type of binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// Returns true if value is not null; otherwise, returns false.
        /// </returns>
#pragma warning disable SA1313
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A missing value or parameter always reads as "not selected".
            if (value == null || parameter == null)
            {
                return false;
            }

            string checkValue = value.ToString();
            string targetValue = parameter.ToString();

            // Names are compared as text, ignoring case. For example, Mode.Fast with parameter
            // "fast" gives true; a numeric parameter such as "1" does not match a name.
            bool result = checkValue.Equals(
                targetValue, StringComparison.InvariantCultureIgnoreCase);

            return result;
        }

        /// <summary>
        /// Checks if value is Boolean and returns it.
        /// </summary>
        /// <param name="value">Boolean value.</param>
        /// <param name="targetType">The type of binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// Returns null if value or parameter is null and value if is not null.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || parameter == null)
            {
                return null;
            }

            // The cast throws if the target sends anything other than a bool.
            bool valuate = (bool)value;
            string targetValue = parameter.ToString();

            if (valuate)
            {
                // Enum.Parse ignores case here, as Convert does. targetType must be the
                // enum type itself.
                return Enum.Parse(targetType, targetValue, true);
            }

            // Unchecking produces null rather than an enum value.
            return null;
        }
#pragma warning restore SA1313
    }
}
