using Intel.NORLAVEX.Common.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace Intel.NORLAVEX.Common.Converters
{
    /// <summary>
    /// Binding converter that shows enum values as their description values and maps a description
    /// back to its enum value.
    /// </summary>
    public class EnumToDescription : IValueConverter
    {
        /// <summary>
        /// Converts the specified value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <exception cref="System.Exception">Should only be used with Enum types</exception>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Enum)
            {
                var enumType = (Enum)value;

                // Run extension method for Enum Types
                return enumType.GetDescriptionValue();
            }

            // Collections convert item by item, recursively, into a list. A string is enumerable,
            // so it reaches this branch and its characters throw. Null throws as well.
            if (value is IEnumerable)
            {
                var stringList = new List<object>();
                var enumList = (IEnumerable)value;
                foreach (var item in enumList)
                {
                    stringList.Add(Convert(item, targetType, parameter, culture));
                }
                return stringList;
            }

            throw new Exception("Should only be used with Enum types");
        }

        /// <summary>
        /// Converts the value back.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Searches in Enum.GetValues order, so when several values share a description the
            // first one wins. Returns null when nothing matches, the target is not an enum, or the
            // value is not a string.
            if (targetType.IsEnum && (value is string))
            {
                var enumList = Enum.GetValues(targetType);
                var valueString = (string)value;
                foreach (var e in enumList)
                {
                    var enumValue = (Enum)e;
                    if (enumValue.GetDescriptionValue() == valueString)
                    {
                        return enumValue;
                    }
                }
            }
            return null;
        }
    }
}
