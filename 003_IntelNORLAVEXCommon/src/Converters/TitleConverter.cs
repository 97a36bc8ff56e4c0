using System;
using System.Globalization;
using System.Windows.Data;

namespace Intel.NORLAVEX.Common.Converters
{
    /// <summary>
    /// Makes a page title from a name and a has-changes flag: "name", or "name *" while there are
    /// unsaved changes.
    /// </summary>
    public class TitleConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string name = values[0] as string;
            bool hasChanges = values.Length > 1 && values[1] is bool && (bool)values[1];
            return hasChanges ? name + " *" : name;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
