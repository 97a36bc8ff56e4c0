/*
 * Describes one plotted line: its title, color, dash pattern, visibility and axis keys, and the
 * data it draws, which comes either from ItemsSource with field names for X and Y or from the
 * Points collection. Every property setter raises PropertyChanged with the property's name so a
 * bound chart can redraw. GetInterpolatedYAtX reads ItemsSource directly and returns the Y value
 * on the line at a given X by interpolating between neighbouring items.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections;
using Intel.NORLAVEX.Common.Models;
using System.Windows;

namespace Intel.NORLAVEX.Common.PlotUtils
{
    public class LineSeries : ISeries, INotifyPropertyChanged
    {
        string _Title;
        Color _Color;
        double[] _Dashes;
        IEnumerable _ItemsSource;
        string _DataFieldX;
        string _DataFieldY;
        bool _IsVisible;
        string _YAxisKey;
        string _XAxisKey;

        /// <summary>
        /// Backs the read-only Points property. It is internal so code in this assembly can fill
        /// it, while outside callers only reach it through ICollection.
        /// </summary>
        internal ObservableCollection<DataPoint> ActualAddedPoints;


        #region Line Series Properties

        public string Title { 
            get {
                return _Title;
            }
            set {
                _Title = value;
                OnPropertyChanged("Title");
            }
        }

        public Color Color
        {
            get { return _Color; }
            set {
                _Color = value;
                OnPropertyChanged("Color");
            }
        }

        /// <summary>
        /// Returns the live collection rather than a copy, so adding to it changes the series.
        /// </summary>
        public ICollection<DataPoint> Points { 
            get 
            {
                return ActualAddedPoints;
            } 
        }

        public double[] Dashes
        {
            get { return _Dashes; }
            set
            {
                _Dashes = value;
                OnPropertyChanged("Dashes");
            }
        }

        public IEnumerable ItemsSource
        {
            get { return _ItemsSource; }
            set
            {
                _ItemsSource = value;
                OnPropertyChanged("ItemsSource");
            }
        }

        public string DataFieldX
        {
            get { return _DataFieldX; }
            set
            {
                _DataFieldX = value;
                OnPropertyChanged("DataFieldX");
            }
        }

        public string DataFieldY
        {
            get { return _DataFieldY; }
            set
            {
                _DataFieldY = value;
                OnPropertyChanged("DataFieldY");
            }
        }

        public bool IsVisible
        {
            get { return _IsVisible; }
            set
            {
                _IsVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        public string XAxisKey
        {
            get { return _XAxisKey; }
            set
            {
                _XAxisKey = value;
                OnPropertyChanged("XAxisKey");
            }
        }

        public string YAxisKey
        {
            get { return _YAxisKey; }
            set
            {
                _YAxisKey = value;
                OnPropertyChanged("YAxisKey");
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Walks ItemsSource pairwise, keeping the previous item in iObj, and returns null when x
        /// falls in no segment. Items must be in ascending X, because the walk stops at the first
        /// segment that starts beyond x. For items (0,0),(2,4),(5,1) and x = 3, the first pair
        /// [0,2) does not hold 3, the second pair [2,5) does, and its ends are passed to
        /// PlotUtils.LinearInterpolate.
        /// </summary>
        public System.Nullable<double> GetInterpolatedYAtX(double x)
        {
            // ItemsSource must be set before this is called, because it is not checked for null.
            IEnumerator iterator = ItemsSource.GetEnumerator();
            iterator.Reset();
            // An empty source returns null here. A single item reaches the final return null
            // because the loop never runs.
            if (!iterator.MoveNext()) return null;
            
            Object iObj = iterator.Current;
            Models.DataPoint firstPoint = null;
            Models.DataPoint secondPoint = null;

            while (iterator.MoveNext())
            {
                Object jObj = iterator.Current;
                firstPoint = null;
                secondPoint = null;
                // The first item of each pair decides the type, either Models.DataPoint or Point.
                // After a Point, the next item is cast straight to Point. After a
                // Models.DataPoint, a next item of another type becomes null through the as cast.
                if (iObj is Models.DataPoint)
                {
                    firstPoint = (iObj) as Models.DataPoint;
                    secondPoint = (jObj) as Models.DataPoint;
                }
                else if (iObj is Point)
                {
                    firstPoint = new Models.DataPoint(((Point)iObj).X, ((Point)iObj).Y, null);
                    secondPoint = new Models.DataPoint(((Point)jObj).X, ((Point)jObj).Y, null);
                }

                // Covers items of any other type and a Models.DataPoint paired with an item of
                // another type.
                if (firstPoint == null || secondPoint == null) return null;

                // Segments are half-open, so an x equal to the last item's X returns null rather
                // than that item's Y.
                if (x >= firstPoint.XValue && x < secondPoint.XValue)
                {
                    return PlotUtils.LinearInterpolate(x, firstPoint.XValue, secondPoint.XValue, firstPoint.YValue, secondPoint.YValue);
                }
                else if (firstPoint.XValue > x)
                {
                    return null;
                }
                iObj = jObj;
            }
            return null;
        }

        #endregion

        #region Constructor

        /// <summary>
        /// A new series starts visible and black, with an empty Points collection. Its title,
        /// dashes, source, field names and axis keys stay null.
        /// </summary>
        public LineSeries()
        {
            ActualAddedPoints = new ObservableCollection<DataPoint>();
            _IsVisible = true;
            _Color = System.Windows.Media.Color.FromRgb(0, 0, 0);
        }
        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    
        #endregion
    }
}
