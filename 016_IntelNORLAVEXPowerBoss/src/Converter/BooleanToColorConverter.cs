/*
 * A WPF value converter that turns a true-like value into the colour name "Red" and anything else
 * into "Black".
 */
using System;
using System.Windows.Data;

namespace Intel.NORLAVEX.PowerBoss.Converter
{
    public class BooleanToColorConverter : IValueConverter
    {
        public BooleanToColorConverter()
        {
        }
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            var cellColor = "Black";
            // This compares the text form, so a bool true or the string "True" gives Red, while
            // "true" in lower case or any other value gives Black.
            if (value.ToString() == "True")
            {
                cellColor = "Red";
            }
            else
            {
                cellColor = "Black";
            }
            return cellColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return (string)"";
        }
    }
}
