/*
 * Shows an element only when the bound PowerProfileSourceEditMode equals the mode given as the
 * converter parameter and collapses it otherwise; converting back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Intel.NORLAVEX.TTC.Enums;

namespace Intel.NORLAVEX.TTC.Views.Converters
{
    public class EditModeToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Both value and parameter are cast directly, so the parameter must be a
            // PowerProfileSourceEditMode value, not a string.
            var mode = (PowerProfileSourceEditMode) value;
            var wanted = (PowerProfileSourceEditMode) parameter;

            return mode == wanted ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
