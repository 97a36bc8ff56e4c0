/*
 * Holds a plot text annotation's text, position, font and alignment settings, and each setter
 * raises PropertyChanged with its property's name so bound views can refresh.
 */
using System.Windows;
using System.ComponentModel;

namespace Intel.NORLAVEX.Common.PlotUtils
{
    public class TextAnnotation : IAnnotation, INotifyPropertyChanged
    {
        #region Properties

        /// <summary>
        /// The weight starts as the normal WPF font weight, so text is not bold until a caller sets
        /// this.
        /// </summary>
        private System.Windows.FontWeight _FontWeight = System.Windows.FontWeights.Normal;

        private string _Text;
        public string Text
        {
            get { return _Text; }
            set
            {
                // The notification is raised on every assignment, even when the new value equals
                // the old one.
                _Text = value;
                OnPropertyChanged("Text");
            }
        }

        private DataPoint _TextPosition;
        public DataPoint TextPosition
        {
            get { return _TextPosition; }
            set
            {
                _TextPosition = value;
                OnPropertyChanged("TextPosition");
            }
        }

        public System.Windows.FontWeight FontWeight
        {
            get { return _FontWeight; }
            set
            {
                _FontWeight = value;
                OnPropertyChanged("FontWeight");
            }
        }

        /// <summary>
        /// Font size starts as NaN rather than a numeric size, while StrokeThickness below starts
        /// at zero, the default for a double.
        /// </summary>
        private double _FontSize = double.NaN;
        public double FontSize
        {
            get { return _FontSize; }
            set
            {
                _FontSize = value;
                OnPropertyChanged("FontSize");
            }
        }

        private double _StrokeThickness;
        public double StrokeThickness
        {
            get { return _StrokeThickness; }
            set
            {
                _StrokeThickness = value;
                OnPropertyChanged("StrokeThickness");
            }
        }

        /// <summary>
        /// Alignments start as Bottom and Left and are changed per annotation through these
        /// setters.
        /// </summary>
        private VerticalAlignment _TextVerticalAlignment = VerticalAlignment.Bottom;
        public VerticalAlignment TextVerticalAlignment
        {
            get { return _TextVerticalAlignment; }
            set
            {
                _TextVerticalAlignment = value;
                OnPropertyChanged("TextVerticalAlignment");
            }
        }

        private HorizontalAlignment _TextHorizontalAlignment = HorizontalAlignment.Left;
        public HorizontalAlignment TextHorizontalAlignment
        {
            get { return _TextHorizontalAlignment; }
            set
            {
                _TextHorizontalAlignment = value;
                OnPropertyChanged("TextHorizontalAlignment");
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each call builds a new PropertyChangedEventArgs naming the property; when no handler is
        /// attached, nothing happens.
        /// </summary>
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
