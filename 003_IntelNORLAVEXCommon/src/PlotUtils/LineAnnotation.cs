/*
 * Keeps the settings of one chart line in private fields, each behind a property whose setter
 * stores the value and then raises PropertyChanged with that property's name, so listeners can
 * react to single changes.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace Intel.NORLAVEX.Common.PlotUtils
{
    /// <summary>
    /// A horizontal, vertical or sloped chart line. A vertical line sits at X, a horizontal one at Y.
    /// </summary>
    public class LineAnnotation : IAnnotation
    {
        /// <summary>
        /// A new line is a dashed, opaque black, one-unit-thick LinearEquation line with X and Y at
        /// zero until they are set.
        /// </summary>
        private LineAnnotationType _Type = LineAnnotationType.LinearEquation;
        private LineStyle _LineStyle = LineStyle.Dash;
        private double _X;
        private double _Y;
        private Color _Color = Color.FromRgb(0, 0, 0);
        private double _StrokeThickness = 1;

        public LineAnnotationType Type
        {
            get { return _Type; }
            // The event is raised on every set, even when the new value equals the old one.
            set { _Type = value; OnPropertyChanged("Type"); }
        }

        public LineStyle LineStyle
        {
            get { return _LineStyle; }
            set { _LineStyle = value; OnPropertyChanged("LineStyle"); }
        }

        public double X
        {
            get { return _X; }
            set { _X = value; OnPropertyChanged("X"); }
        }

        public double Y
        {
            get { return _Y; }
            set { _Y = value; OnPropertyChanged("Y"); }
        }

        public Color Color
        {
            get { return _Color; }
            set { _Color = value; OnPropertyChanged("Color"); }
        }

        public double StrokeThickness
        {
            get { return _StrokeThickness; }
            set { _StrokeThickness = value; OnPropertyChanged("StrokeThickness"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // With no handler attached the event is skipped, since invoking the null delegate
            // would throw.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
