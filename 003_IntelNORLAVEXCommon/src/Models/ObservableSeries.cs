/*
 * Holds one chart series' data and display settings. Each setter stores its value and then calls
 * NotifyPropertyChanged with the property's name, so listeners see every change, including a set
 * that does not change the value.
 */
using System.Collections.Generic;
using Intel.NORLAVEX.Common.Interfaces;

namespace Intel.NORLAVEX.Common.Models
{
    /// <summary>
    /// A chart series as view models hold it. ObservableSeriesAdapter turns each one into a plot
    /// series and follows Title, DataSeries and AxisName. The style properties hold names from the
    /// Constants style tables.
    /// </summary>
    public class ObservableSeries : ObservableObject
    {
        private string _name;
        private string _title;
        private ObservableSeriesType _type;
        /// <summary>
        /// Only replacing the list raises a notification; adding points to the current list raises
        /// none, so assign a new list when the points change.
        /// </summary>
        private List<IDataPoint> _dataSeries;
        private string _axisName;
        private string _polylineStyle;
        private string _scatterDataPointStyle;
        private string _legendItemStyle;
        /// <summary>
        /// Holds whatever object a caller attaches; the series only stores it and reports when it
        /// changes.
        /// </summary>
        private object _tag;

        /// <summary>
        /// The name passed to NotifyPropertyChanged must match the property name exactly, or bound
        /// listeners will not refresh.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; NotifyPropertyChanged("Name"); }
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; NotifyPropertyChanged("Title"); }
        }

        public ObservableSeriesType Type
        {
            get { return _type; }
            set { _type = value; NotifyPropertyChanged("Type"); }
        }

        public List<IDataPoint> DataSeries
        {
            get { return _dataSeries; }
            set { _dataSeries = value; NotifyPropertyChanged("DataSeries"); }
        }

        public string AxisName
        {
            get { return _axisName; }
            set { _axisName = value; NotifyPropertyChanged("AxisName"); }
        }

        public string PolylineStyle
        {
            get { return _polylineStyle; }
            set { _polylineStyle = value; NotifyPropertyChanged("PolylineStyle"); }
        }

        public string ScatterDataPointStyle
        {
            get { return _scatterDataPointStyle; }
            set { _scatterDataPointStyle = value; NotifyPropertyChanged("ScatterDataPointStyle"); }
        }

        public string LegendItemStyle
        {
            get { return _legendItemStyle; }
            set { _legendItemStyle = value; NotifyPropertyChanged("LegendItemStyle"); }
        }

        public object Tag
        {
            get { return _tag; }
            set { _tag = value; NotifyPropertyChanged("Tag"); }
        }
    }
}
