/*
 * Describes a marker-only series: where its points come from (ItemsSource read through the
 * DataFieldX and DataFieldY names, plus ActualAddedPoints), which axes it uses by key, and how its
 * markers look. Each setter stores its value and raises PropertyChanged with that property's name.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media;

namespace Intel.NORLAVEX.Common.PlotUtils
{
    /// <summary>
    /// Series of separate markers. Its Color is the marker fill, which is what OxyPlotAdapter binds.
    /// </summary>
    public class ScatterSeries : ISeries, INotifyPropertyChanged
    {
        string _Title;
        IEnumerable _ItemsSource;
        string _DataFieldX;
        string _DataFieldY;
        /// <summary>
        /// A new series is visible and draws opaque black squares of size 5 until these are
        /// changed.
        /// </summary>
        bool _IsVisible = true;
        string _XAxisKey;
        string _YAxisKey;
        MarkerType _MarkerType = MarkerType.Square;
        Color _MarkerFill = Color.FromRgb(0, 0, 0);
        double _MarkerSize = 5;

        /// <summary>
        /// Points added one by one, copied into the OxyPlot series beside the ItemsSource binding.
        /// </summary>
        internal ObservableCollection<DataPoint> ActualAddedPoints = new ObservableCollection<DataPoint>();

        public string Title
        {
            get { return _Title; }
            set { _Title = value; OnPropertyChanged("Title"); }
        }

        /// <summary>
        /// Color has no field of its own and reads and writes MarkerFill. Setting Color therefore
        /// raises PropertyChanged twice, first for MarkerFill from that setter and then for Color,
        /// while setting MarkerFill directly raises only MarkerFill.
        /// </summary>
        public Color Color
        {
            get { return MarkerFill; }
            set { MarkerFill = value; OnPropertyChanged("Color"); }
        }

        /// <summary>
        /// Only the reference is stored: assigning a new collection raises ItemsSource, but adding
        /// to or removing from the same collection raises nothing from this class.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return _ItemsSource; }
            set { _ItemsSource = value; OnPropertyChanged("ItemsSource"); }
        }

        /// <summary>
        /// The name is stored as given. This class never reads members of the ItemsSource elements
        /// itself.
        /// </summary>
        public string DataFieldX
        {
            get { return _DataFieldX; }
            set { _DataFieldX = value; OnPropertyChanged("DataFieldX"); }
        }

        public string DataFieldY
        {
            get { return _DataFieldY; }
            set { _DataFieldY = value; OnPropertyChanged("DataFieldY"); }
        }

        public bool IsVisible
        {
            get { return _IsVisible; }
            set { _IsVisible = value; OnPropertyChanged("IsVisible"); }
        }

        public string XAxisKey
        {
            get { return _XAxisKey; }
            set { _XAxisKey = value; OnPropertyChanged("XAxisKey"); }
        }

        public string YAxisKey
        {
            get { return _YAxisKey; }
            set { _YAxisKey = value; OnPropertyChanged("YAxisKey"); }
        }

        public MarkerType MarkerType
        {
            get { return _MarkerType; }
            set { _MarkerType = value; OnPropertyChanged("MarkerType"); }
        }

        public Color MarkerFill
        {
            get { return _MarkerFill; }
            set { _MarkerFill = value; OnPropertyChanged("MarkerFill"); }
        }

        public double MarkerSize
        {
            get { return _MarkerSize; }
            set { _MarkerSize = value; OnPropertyChanged("MarkerSize"); }
        }

        /// <summary>
        /// Markers stand alone, so there is no value between them.
        /// </summary>
        public double? GetInterpolatedYAtX(double x)
        {
            // Null is returned for every x, even one that exactly matches a plotted point, so
            // callers get no value from a scatter series.
            return null;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // The null check skips raising when no handler is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
