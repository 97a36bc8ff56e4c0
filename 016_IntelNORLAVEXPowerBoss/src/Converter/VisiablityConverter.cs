/*
 * Maps a value whose text is "True" to the string "Visible" and any other value to "Collapsed",
 * names WPF can convert to Visibility values.
 */
using System;
using System.Windows.Data;

namespace Intel.NORLAVEX.PowerBoss.Converter
{
    public class VisiablityConverter : IValueConverter
    {
        public VisiablityConverter()
        {
        }
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            var cellColor = "";
            // A bool true gives "True" from ToString; lower-case "true" does not match.
            if (value.ToString() == "True")
            {
                cellColor = "Visible";
            }
            else
            {
                cellColor = "Collapsed";
            }
            return cellColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // ConvertBack ignores its input and reports true.
            return (bool)true;
        }
    }
}
