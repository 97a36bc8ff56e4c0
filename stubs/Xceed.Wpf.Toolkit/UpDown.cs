// Stand-in for the Extended WPF Toolkit's numeric up-down controls (Xceed.Wpf.Toolkit), which no registry serves.
// A text box whose text follows Value and whose parsed input, kept within Minimum..Maximum, sets it.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public abstract class UpDownBase<T> : TextBox where T : struct, IComparable<T>
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(T?), typeof(UpDownBase<T>),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((UpDownBase<T>)d).ShowValue()));

        public T? Value
        {
            get { return (T?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// These are plain properties here, not dependency properties as in Xceed, so they cannot
        /// be bound.
        /// </summary>
        public T? Minimum { get; set; }

        public T? Maximum { get; set; }

        /// <summary>
        /// Nothing here steps Value by Increment: unlike Xceed, this control has no spinner, arrow
        /// keys or wheel.
        /// </summary>
        public T Increment { get; set; }

        protected abstract bool TryParse(string text, out T value);

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            T value;
            if (TryParse(Text, out value))
            {
                if (Minimum.HasValue && value.CompareTo(Minimum.Value) < 0) value = Minimum.Value;
                if (Maximum.HasValue && value.CompareTo(Maximum.Value) > 0) value = Maximum.Value;
                Value = value;
            }
            ShowValue();
        }

        private void ShowValue()
        {
            Text = Value.HasValue ? Convert.ToString(Value.Value, CultureInfo.CurrentCulture) : string.Empty;
        }
    }

    public class DoubleUpDown : UpDownBase<double>
    {
        protected override bool TryParse(string text, out double value)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value);
        }
    }

    public class IntegerUpDown : UpDownBase<int>
    {
        protected override bool TryParse(string text, out int value)
        {
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value);
        }
    }
}
