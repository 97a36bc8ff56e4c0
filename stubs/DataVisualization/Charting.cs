// Stand-in for the WPF Toolkit's System.Windows.Controls.DataVisualization charting controls, which no registry
// serves. The chart holds its axes and series so the views compile and bind; it draws nothing.
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows.Markup;

namespace System.Windows.Controls.DataVisualization.Charting
{
    public enum AxisOrientation
    {
        None,
        X,
        Y
    }

    [ContentProperty("Series")]
    public class Chart : Control
    {
        public Collection<LinearAxis> Axes { get; } = new Collection<LinearAxis>();

        public Collection<LineSeries> Series { get; } = new Collection<LineSeries>();

        public object Title { get; set; }
    }

    public class LinearAxis : FrameworkElement
    {
        public AxisOrientation Orientation { get; set; }

        public object Title { get; set; }
    }

    public class LineSeries : FrameworkElement
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(LineSeries), new PropertyMetadata(null));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public string IndependentValuePath { get; set; }

        public string DependentValuePath { get; set; }

        public object Title { get; set; }
    }
}
