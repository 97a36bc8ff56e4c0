/*
 * Converts a bool into an OxyPlot grid line style for WPF bindings: true shows solid lines and
 * false hides them.
 */
using System;
using System.Windows.Data;
using OxyPlot.Wpf;
using OxyPlot;

namespace Intel.NORLAVEX.Common.PlotUtils
{
    public class BoolToGridLineStyleConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed bool, because unboxing a null or another type throws.
            if ((bool)value)
                return LineStyle.Solid;
            else
                return LineStyle.None;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Dash, Dot or any other style besides None converts back to true, so a round trip can
            // lose the original style.
            if ((LineStyle)value == LineStyle.None)
                return false;
            else
                return true;
        }
    }
}
