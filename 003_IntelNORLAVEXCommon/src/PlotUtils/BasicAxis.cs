/*
 * Stores axis settings in backing fields and raises PropertyChanged with the property's name on
 * every set, so a binding layer can push each change to a plot axis. No setter checks its value or
 * compares it with the old one.
 */
using System.ComponentModel;
using System.Windows;

namespace Intel.NORLAVEX.Common.PlotUtils
{
    /// <summary>
    /// The axis properties that OxyPlotAdapter binds. Defaults match OxyPlot's: NaN limits let the
    /// axis range itself.
    /// </summary>
    public class BasicAxis : IAxis
    {
        private string _Title;
        private AxisPosition _Position = AxisPosition.Left;
        /// <summary>
        /// NaN means no fixed limit at that end; setting a number pins it, e.g. Minimum 0 with
        /// Maximum NaN keeps 0 at the bottom while the top follows the data.
        /// </summary>
        private double _Minimum = double.NaN;
        private double _Maximum = double.NaN;
        private FontWeight _TitleFontWeight = FontWeights.Normal;
        /// <summary>
        /// 0.5 places the title at the middle of the axis length.
        /// </summary>
        private double _TitlePosition = 0.5;
        private double _AxisTitleDistance = 4;
        private string _Key;
        private bool _IsAxisVisible = true;
        /// <summary>
        /// NaN leaves the title at the plot's default font size.
        /// </summary>
        private double _TitleFontSize = double.NaN;
        /// <summary>
        /// No major grid lines are drawn unless a style is set.
        /// </summary>
        private LineStyle _MajorGridlineStyle = LineStyle.None;

        public string Title
        {
            get { return _Title; }
            set { _Title = value; OnPropertyChanged("Title"); }
        }

        public AxisPosition Position
        {
            get { return _Position; }
            set { _Position = value; OnPropertyChanged("Position"); }
        }

        public double Minimum
        {
            get { return _Minimum; }
            set { _Minimum = value; OnPropertyChanged("Minimum"); }
        }

        public double Maximum
        {
            get { return _Maximum; }
            set { _Maximum = value; OnPropertyChanged("Maximum"); }
        }

        public FontWeight TitleFontWeight
        {
            get { return _TitleFontWeight; }
            set { _TitleFontWeight = value; OnPropertyChanged("TitleFontWeight"); }
        }

        public double TitlePosition
        {
            get { return _TitlePosition; }
            set { _TitlePosition = value; OnPropertyChanged("TitlePosition"); }
        }

        public double AxisTitleDistance
        {
            get { return _AxisTitleDistance; }
            set { _AxisTitleDistance = value; OnPropertyChanged("AxisTitleDistance"); }
        }

        public string Key
        {
            get { return _Key; }
            set { _Key = value; OnPropertyChanged("Key"); }
        }

        public bool IsAxisVisible
        {
            get { return _IsAxisVisible; }
            set { _IsAxisVisible = value; OnPropertyChanged("IsAxisVisible"); }
        }

        public double TitleFontSize
        {
            get { return _TitleFontSize; }
            set { _TitleFontSize = value; OnPropertyChanged("TitleFontSize"); }
        }

        public LineStyle MajorGridlineStyle
        {
            get { return _MajorGridlineStyle; }
            set { _MajorGridlineStyle = value; OnPropertyChanged("MajorGridlineStyle"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no one has subscribed; propertyName must match a property name for a
        /// binding to pick up the change.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
