/*
 * Holds one X/Y pair in a WPF Point and raises PropertyChanged with the property's name whenever X
 * or Y is set, so bound views can follow edits to single points.
 */
using System.ComponentModel;
using System.Windows;

namespace Intel.NORLAVEX.Common.PlotUtils
{
    public class DataPoint : INotifyPropertyChanged
    {
        Point _Point;

        /// <summary>
        /// Leaves the point at (0, 0), the default value of the Point struct.
        /// </summary>
        public DataPoint()
        {
        }

        public DataPoint(double X, double Y)
        {
            _Point = new Point(X, Y);
        }

        public double X{
            get {
                return _Point.X;
            }
            set
            {
                // Point is a struct held in a field, so this writes it in place. The event is
                // raised after the write, so handlers read the new value.
                _Point.X = value;
                OnPropertyChanged("X");
            }
        }

        public double Y
        {
            get
            {
                return _Point.Y;
            }
            set
            {
                _Point.Y = value;
                OnPropertyChanged("Y");
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
