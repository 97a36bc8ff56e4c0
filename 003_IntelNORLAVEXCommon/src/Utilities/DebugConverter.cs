/*
 * Value converter for inspecting a binding: each conversion in either direction breaks into the
 * debugger, then hands the value back unchanged, ignoring target type, parameter and culture.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Diagnostics;
using Intel.NORLAVEX.Common.Utilities;

namespace Intel.NORLAVEX.Common.Utilities
{
    public class DebugConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Debugger.Break();
            return value;
        }



        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Debugger.Break();
            return value;
        }
    }
}
