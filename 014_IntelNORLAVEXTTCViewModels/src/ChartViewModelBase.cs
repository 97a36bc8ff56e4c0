/*
 * Holds the chart state shared by derived chart view models: the series to plot, a result name,
 * nullable primary and secondary Y-axis limits, X-axis limits, margins for all three axes and
 * three gridline switches. Every setter raises a change notification only when the stored value
 * actually changes, and the double setters test the difference against double.Epsilon instead of
 * using equality. The gridline switches also write each new value to UserSettings, and DoLoad
 * reads those settings back before calling the derived class's ChartAllDefaultSeries to fill the
 * chart. Derived classes supply ChartAllDefaultSeries and SetYAxisMaximumAndMinimums; this class
 * itself never calls the latter.
 */
using System;
using System.Collections.ObjectModel;
using Intel.NORLAVEX.Common.ViewModels;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.Common.Extensions;
using Intel.NORLAVEX.TTC.Interfaces;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;

namespace Intel.NORLAVEX.TTC.ViewModels
{
    public abstract class ChartViewModelBase : ViewModelBase
    {
        #region Constructor

        protected ChartViewModelBase()
            : base()
        {
            // Starts with an empty collection so derived classes and bindings can add series
            // without a null check; swapping in a whole new collection later goes through the
            // setter and notifies.
            this.ChartedSeriesCollection = new ObservableCollection<ObservableSeries>();

        }

        #endregion

        #region Private Members

        private bool _addingOrRemovingCalculatedResults;
        private string _resultsName;
        private ObservableCollection<ObservableSeries> _chartedSeriesCollection;
        /// <summary>
        /// Null means no primary limit is set; in the nullable setters, null to a number and a
        /// number to null both count as changes and notify.
        /// </summary>
        private double? _currentPrimaryYAxisMinimum;
        private double? _currentPrimaryYAxisMaximum;
        /// <summary>
        /// Defaults are 1 for the primary margin, 0.1 for the secondary and 2 for X; this class
        /// only stores them and adds them to no limit itself.
        /// </summary>
        private double _primaryYAxisMargin = 1;
        private double? _currentSecondaryYAxisMinimum;
        private double? _currentSecondaryYAxisMaximum;
        private double _secondaryYAxisMargin = .1;

        
        private double _xAxisMargin = 2;
        /// <summary>
        /// The X limits start at 0.1 and 100 and, unlike the Y limits, can never be null.
        /// </summary>
        private double _currentXAxisMinimum = .1;
        private double _currentXAxisMaximum = 100;

        /// <summary>
        /// All three switches start false and get their saved values in DoLoad.
        /// </summary>
        private bool _showXAxisGridLines;
        private bool _showPrimaryYAxisGridLines;
        private bool _showSecondaryYAxisGridLines;

        /// <summary>
        /// Called at the end of DoLoad with usePrefs left at its default of true.
        /// </summary>
        protected abstract void ChartAllDefaultSeries(bool usePrefs = true);
        /// <summary>
        /// Left to derived classes to compute the Y-axis limits; nothing in this base calls it.
        /// </summary>
        protected abstract void SetYAxisMaximumAndMinimums();
        #endregion

        #region Public Properties

        public bool AddingOrRemovingCalculatedResults
        {
            get
            {
                return _addingOrRemovingCalculatedResults;
            }
            set
            {
                if (_addingOrRemovingCalculatedResults != value)
                {
                    _addingOrRemovingCalculatedResults = value;
                    NotifyPropertyChanged("AddingOrRemovingCalculatedResults");                   
                }   
            }
        }


        public string ResultsName
        {
            get
            {
                return _resultsName;
            }
            set
            {
                // C# compares strings by value here, so assigning an equal string raises nothing.
                if (_resultsName != value)
                {
                    _resultsName = value;
                    NotifyPropertyChanged("ResultsName");
                }
            }
        }

        /// <summary>
        /// Collection of Series to be plotted on the chart.
        /// </summary> 
        public ObservableCollection<ObservableSeries> ChartedSeriesCollection
        {
            get
            {
                return _chartedSeriesCollection;
            }
            set
            {
                // Reference comparison: assigning the same instance raises nothing, and adding or
                // removing series inside it is reported by the collection's own CollectionChanged,
                // not by this property.
                if (_chartedSeriesCollection != value)
                {
                    _chartedSeriesCollection = value;
                    NotifyPropertyChanged("ChartedSeriesCollection");
                }
            }
        }




        public double PrimaryYAxisMargin
        {
            get
            {
                return _primaryYAxisMargin;
            }
            set
            {
                // double.Epsilon is the smallest positive double, so nearly any real difference
                // notifies: 1 to 1.0000001 passes. A NaN value makes the comparison false, so NaN
                // is never stored.
                if (Math.Abs(_primaryYAxisMargin - value) > double.Epsilon)
                {
                    _primaryYAxisMargin = value;
                    NotifyPropertyChanged("PrimaryYAxisMargin");
                }
            }
        }

        public double? CurrentPrimaryYAxisMinimum
        {
            get
            {
                return _currentPrimaryYAxisMinimum;
            }
            set
            {
                // Lifted nullable comparison: two nulls are equal, and null versus any number is
                // unequal.
                if (_currentPrimaryYAxisMinimum != value)
                {
                    _currentPrimaryYAxisMinimum = value;
                    NotifyPropertyChanged("CurrentPrimaryYAxisMinimum");
                }
            }
        }


        public double? CurrentPrimaryYAxisMaximum
        {
            get
            {
                return _currentPrimaryYAxisMaximum;
            }
            set
            {
                if (_currentPrimaryYAxisMaximum != value)
                {
                    _currentPrimaryYAxisMaximum = value;
                    NotifyPropertyChanged("CurrentPrimaryYAxisMaximum");
                }
            }
        }


        public double SecondaryYAxisMargin
        {
            get
            {
                return _secondaryYAxisMargin;
            }
            set
            {
                if (Math.Abs(_secondaryYAxisMargin - value) > double.Epsilon)
                {
                    _secondaryYAxisMargin = value;
                    NotifyPropertyChanged("SecondaryYAxisMargin");
                }
            }
        }





        public double? CurrentSecondaryYAxisMinimum
        {
            get
            {
                return _currentSecondaryYAxisMinimum;
            }
            set
            {
                if (_currentSecondaryYAxisMinimum != value)
                {
                    _currentSecondaryYAxisMinimum = value;
                    NotifyPropertyChanged("CurrentSecondaryYAxisMinimum");
                }
            }
        }


        public double? CurrentSecondaryYAxisMaximum
        {
            get
            {
                return _currentSecondaryYAxisMaximum;
            }
            set
            {
                if (_currentSecondaryYAxisMaximum != value)
                {
                    _currentSecondaryYAxisMaximum = value;
                    NotifyPropertyChanged("CurrentSecondaryYAxisMaximum");
                }
            }
        }


        public double XAxisMargin
        {
            get
            {
                return _xAxisMargin;
            }
            set
            {
                if (Math.Abs(_xAxisMargin - value) > double.Epsilon)
                {
                    _xAxisMargin = value;
                    NotifyPropertyChanged("XAxisMargin");
                }
            }
        }

        public double CurrentXAxisMinimum
        {
            get
            {
                return _currentXAxisMinimum;
            }
            set
            {
                // Neither X setter checks the minimum against the maximum, so a value beyond the
                // other limit is stored as given.
                if (Math.Abs(_currentXAxisMinimum - value) > double.Epsilon)
                {

                    _currentXAxisMinimum = value;
                    NotifyPropertyChanged("CurrentXAxisMinimum");
                }
            }
        }

        public double CurrentXAxisMaximum
        {
            get
            {
                return _currentXAxisMaximum;
            }
            set
            {
                if (Math.Abs(_currentXAxisMaximum - value) > double.Epsilon)
                {
                    _currentXAxisMaximum = value;
                    NotifyPropertyChanged("CurrentXAxisMaximum");
                }
            }
        }


        public bool ShowXAxisGridLines
        {
            get
            {
                return _showXAxisGridLines;
            }
            set
            {
                if (_showXAxisGridLines != value)
                {
                    _showXAxisGridLines = value;
                    // The setting is written before the notification, as value.ToString(), and
                    // DoLoad reads it back through ToBoolean.
                    UserSettings.SetValue("ShowXAxisGridLines", value.ToString());
                    NotifyPropertyChanged("ShowXAxisGridLines");
                }
            }
        }

        public bool ShowPrimaryYAxisGridLines
        {
            get
            {
                return _showPrimaryYAxisGridLines;
            }
            set
            {
                if (_showPrimaryYAxisGridLines != value)
                {
                    _showPrimaryYAxisGridLines = value;
                    UserSettings.SetValue("ShowPrimaryYAxisGridLines", value.ToString());
                    NotifyPropertyChanged("ShowPrimaryYAxisGridLines");
                }
            }
        }

        public bool ShowSecondaryYAxisGridLines
        {
            get
            {
                return _showSecondaryYAxisGridLines;
            }
            set
            {
                if (_showSecondaryYAxisGridLines != value)
                {
                    _showSecondaryYAxisGridLines = value;
                    UserSettings.SetValue("ShowSecondaryYAxisGridLines", value.ToString());
                    NotifyPropertyChanged("ShowSecondaryYAxisGridLines");
                }
            }
        }

        #endregion


        #region Public Functions

        /// <summary>
        /// Empty here: redrawing is left to derived classes, which can override it.
        /// </summary>
        public override void Refresh()
        {
           
        }
        #endregion


        #region Protected Functions

        /// <summary>
        /// Each assignment goes through its setter, so a saved value that differs from the field
        /// writes the same string back to UserSettings and notifies, while a matching value does
        /// nothing.
        /// </summary>
        protected override void DoLoad()
        {
            // Determine if gridlines should be displayed.
            ShowXAxisGridLines = UserSettings.GetValue("ShowXAxisGridLines").ToBoolean();
            ShowPrimaryYAxisGridLines = UserSettings.GetValue("ShowPrimaryYAxisGridLines").ToBoolean();
            ShowSecondaryYAxisGridLines = UserSettings.GetValue("ShowSecondaryYAxisGridLines").ToBoolean();

            ShowXAxisGridLines = UserSettings.GetValue("ShowXAxisGridLines").ToBoolean();
            ShowPrimaryYAxisGridLines = UserSettings.GetValue("ShowPrimaryYAxisGridLines").ToBoolean();
            ShowSecondaryYAxisGridLines = UserSettings.GetValue("ShowSecondaryYAxisGridLines").ToBoolean();
            // Runs only after the gridline switches are set, so the default series are charted
            // with the restored settings already in place.
            ChartAllDefaultSeries();
        }

        #endregion
    }
}
