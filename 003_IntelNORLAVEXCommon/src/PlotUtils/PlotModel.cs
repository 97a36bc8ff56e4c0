/*
 * Holds the plot's title and legend settings in fields that raise PropertyChanged on each set, and
 * its series, axes and annotations in three observable collections created once. Nothing in this
 * class calls Invalidate by itself: neither a setter nor a collection change does. A caller edits
 * the model and then calls Invalidate, which raises Invalidated only while
 * DisableInvalidateCounter is zero or below.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media;

namespace Intel.NORLAVEX.Common.PlotUtils
{
    /// <summary>
    /// The application's plot model. OxyPlotAdapter mirrors it onto an OxyPlot model, and
    /// PlotView redraws on Invalidated. The defaults match OxyPlot's, because the adapter copies
    /// every bound value at once.
    /// </summary>
    public class PlotModel : INotifyPropertyChanged
    {
        private string _Title;
        private string _Subtitle;
        private bool _IsLegendVisible = true;
        private LegendPlacement _LegendPlacement = LegendPlacement.Inside;
        private LegendPosition _LegendPosition = LegendPosition.RightTop;
        private LegendOrientation _LegendOrientation = LegendOrientation.Vertical;
        private double _LegendBorderThickness = 1;
        /// <summary>
        /// NaN is the starting value rather than a size, so an unset legend font size is carried as
        /// NaN instead of as zero.
        /// </summary>
        private double _LegendFontSize = double.NaN;
        /// <summary>
        /// No initializer, so this starts as default(Color), with alpha, red, green and blue all
        /// zero, which is fully transparent black.
        /// </summary>
        private Color _LegendBorder;

        /// <summary>
        /// The collections are made only here and their setters are private, so the same instances
        /// last for the model's lifetime and handlers attached to them are never left on a replaced
        /// collection.
        /// </summary>
        public PlotModel()
        {
            Series = new ObservableCollection<ISeries>();
            Axes = new ObservableCollection<IAxis>();
            Annotations = new ObservableCollection<IAnnotation>();
        }

        public string Title
        {
            get { return _Title; }
            set { _Title = value; OnPropertyChanged("Title"); }
        }

        public string Subtitle
        {
            get { return _Subtitle; }
            set { _Subtitle = value; OnPropertyChanged("Subtitle"); }
        }

        public bool IsLegendVisible
        {
            get { return _IsLegendVisible; }
            set { _IsLegendVisible = value; OnPropertyChanged("IsLegendVisible"); }
        }

        public LegendPlacement LegendPlacement
        {
            get { return _LegendPlacement; }
            set { _LegendPlacement = value; OnPropertyChanged("LegendPlacement"); }
        }

        public LegendPosition LegendPosition
        {
            get { return _LegendPosition; }
            set { _LegendPosition = value; OnPropertyChanged("LegendPosition"); }
        }

        public LegendOrientation LegendOrientation
        {
            get { return _LegendOrientation; }
            set { _LegendOrientation = value; OnPropertyChanged("LegendOrientation"); }
        }

        public double LegendBorderThickness
        {
            get { return _LegendBorderThickness; }
            set { _LegendBorderThickness = value; OnPropertyChanged("LegendBorderThickness"); }
        }

        public double LegendFontSize
        {
            get { return _LegendFontSize; }
            set { _LegendFontSize = value; OnPropertyChanged("LegendFontSize"); }
        }

        public Color LegendBorder
        {
            get { return _LegendBorder; }
            set { _LegendBorder = value; OnPropertyChanged("LegendBorder"); }
        }

        public ObservableCollection<ISeries> Series { get; private set; }

        public ObservableCollection<IAxis> Axes { get; private set; }

        public ObservableCollection<IAnnotation> Annotations { get; private set; }

        /// <summary>
        /// While above zero, Invalidate does nothing; DisableAutoInvalidate counts it up and down.
        /// </summary>
        public int DisableInvalidateCounter { get; set; }

        /// <summary>
        /// Asks the views showing this model to redraw.
        /// </summary>
        public event Action Invalidated;

        public void Invalidate()
        {
            // A call made while the counter is 1 or more is dropped, not deferred, and nothing
            // here replays it when the counter returns to 0, so the caller must call Invalidate
            // again afterward to get the redraw.
            if (DisableInvalidateCounter > 0)
            {
                return;
            }
            // No subscriber means no view to redraw, and the check avoids invoking a null
            // delegate.
            if (Invalidated != null)
            {
                Invalidated();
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
