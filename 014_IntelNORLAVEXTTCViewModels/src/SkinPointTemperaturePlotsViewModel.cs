/*
 * Holds one set of calculated results and shows a single time step of it as front and back skin
 * point collections carrying temperatures. Setting CalculatedResults first recomputes the
 * temperature range over the whole run from both skin series, then refills both collections.
 * Changing CurrentTimeSlice, which is clamped to 0..MaximumTimeSlice, refills them again. Each
 * refill rebuilds the collections from the characterization's skin point layouts and takes each
 * point's value from the slice at CurrentTime. A failure shows an error and raises ErrorOccured.
 */
namespace Intel.NORLAVEX.TTC.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;

    using Intel.NORLAVEX.Common.ViewModels;
    using Intel.NORLAVEX.TTC.Enums;
    using Intel.NORLAVEX.TTC.Interfaces.Characterization;
    using Intel.NORLAVEX.TTC.Interfaces.Results;

    /// <summary>
    /// One time slice of a simulation laid over the front and back skin grids: each skin point
    /// carries its temperature at the chosen time step.
    /// </summary>
    public class SkinPointTemperaturePlotsViewModel : ViewModelBase
    {
        /// <summary>
        /// Source of every derived property here; while it is null both update methods return at
        /// once and the getters fall back to 0 or null.
        /// </summary>
        private ICalculatedResults _CalculatedResults;
        private int _CurrentTimeSlice;

        public SkinPointTemperaturePlotsViewModel()
        {
            // Made once here; later updates clear and refill these same instances, so a bound view
            // keeps its reference.
            FrontTemperaturePoints = new ObservableCollection<ITemperaturePoint>();
            BackTemperaturePoints = new ObservableCollection<ITemperaturePoint>();
        }

        /// <summary>
        /// Raised when the results cannot be shown on the skin grids.
        /// </summary>
        public event EventHandler ErrorOccured;

        public ICalculatedResults CalculatedResults
        {
            get { return _CalculatedResults; }
            set
            {
                _CalculatedResults = value;
                NotifyPropertyChanged("CalculatedResults");
                // These properties have no setters of their own, so they are announced here, where
                // the value they derive from changes.
                NotifyPropertyChanged("MaximumTimeSlice");
                NotifyPropertyChanged("PlotInformation");
                // The range is computed once per result set, before the points are filled, not on
                // each time step.
                UpdateRange();
                UpdateTimeSlice();
            }
        }

        /// <summary>
        /// The platform size and the front and back grid layouts.
        /// </summary>
        public ITemperaturePlotInformation PlotInformation
        {
            get
            {
                // Any link of the chain may be null, and a null anywhere yields a null plot
                // information.
                var characterization = CalculatedResults != null ? CalculatedResults.Characterization : null;
                var information = characterization != null ? characterization.GetInformation() : null;
                return information != null ? information.GetTemperaturePlotInformation() : null;
            }
        }

        /// <summary>
        /// Index of the shown time step.
        /// </summary>
        public int CurrentTimeSlice
        {
            get { return _CurrentTimeSlice; }
            set
            {
                // With 5 times MaximumTimeSlice is 4, so setting 7 stores 4 and setting -2 stores
                // 0; a clamped value equal to the current one returns without a refill.
                value = Math.Max(0, Math.Min(value, MaximumTimeSlice));
                if (_CurrentTimeSlice != value)
                {
                    _CurrentTimeSlice = value;
                    NotifyPropertyChanged("CurrentTimeSlice");
                    UpdateTimeSlice();
                }
            }
        }

        public int MaximumTimeSlice
        {
            // Last valid index into Times, 0 both with no results and with an empty Times, so 0
            // alone does not prove a step exists.
            get { return CalculatedResults != null && CalculatedResults.Times.Count > 0 ? CalculatedResults.Times.Count - 1 : 0; }
        }

        /// <summary>
        /// The time of the shown step, in seconds.
        /// </summary>
        public double CurrentTime
        {
            // Reads Times at the current index, which the CurrentTimeSlice setter keeps between 0
            // and MaximumTimeSlice.
            get { return CalculatedResults != null && CalculatedResults.Times.Count > 0 ? CalculatedResults.Times[CurrentTimeSlice] : 0; }
        }

        public ObservableCollection<ITemperaturePoint> FrontTemperaturePoints { get; protected set; }
        public ObservableCollection<ITemperaturePoint> BackTemperaturePoints { get; protected set; }

        /// <summary>
        /// The coolest and hottest skin temperature over the whole run, so colours compare
        /// between time steps.
        /// </summary>
        public double MinimumTemperature { get; protected set; }
        public double MaximumTemperature { get; protected set; }

        /// <summary>
        /// Refills only the points; the temperature range is left as it is.
        /// </summary>
        public override void Refresh()
        {
            UpdateTimeSlice();
        }

        protected override void DoLoad()
        {
        }

        private void UpdateRange()
        {
            if (CalculatedResults == null)
                return;

            // Flattens every series of both the front and the back skin trace into one list of Y
            // values.
            var values = new[] { TransientTraceType.FrontSkinPoints, TransientTraceType.BackSkinPoints }
                .SelectMany(x => CalculatedResults.GetSeries(x).Values)
                .SelectMany(x => x.Select(p => p.YValue))
                .ToList();
            // Floor and Ceiling round outwards to whole numbers, so values from 31.4 to 47.2 give
            // a range of 31 to 48; no values give 0 and 0.
            MinimumTemperature = values.Count > 0 ? Math.Floor(values.Min()) : 0;
            MaximumTemperature = values.Count > 0 ? Math.Ceiling(values.Max()) : 0;
            NotifyPropertyChanged("MinimumTemperature");
            NotifyPropertyChanged("MaximumTemperature");
        }

        private void UpdateTimeSlice()
        {
            // The characterization supplies the point layouts, so without it there is nothing to
            // fill.
            if (CalculatedResults == null || CalculatedResults.Characterization == null)
                return;

            try
            {
                var characterization = CalculatedResults.Characterization;
                // Front is filled before back; if the front fill throws, the back collection is
                // not touched.
                Fill(FrontTemperaturePoints, characterization.GetFrontSkinPoints(), TransientTraceType.FrontSkinPoints);
                Fill(BackTemperaturePoints, characterization.GetBackSkinPoints(), TransientTraceType.BackSkinPoints);
            }
            catch (Exception ex)
            {
                // The collection being filled may be left cleared or partly filled, and
                // CurrentTime is not announced.
                ShowError("Skin point temperatures", ex.Message, ex);
                if (ErrorOccured != null)
                    ErrorOccured(this, EventArgs.Empty);
                return;
            }

            // Reached only after both fills succeed.
            NotifyPropertyChanged("CurrentTime");
        }

        /// <summary>
        /// Copies the skin points with their temperature at the current time.
        /// </summary>
        private void Fill(ObservableCollection<ITemperaturePoint> target, System.Collections.Generic.List<ITemperaturePoint> points, TransientTraceType traceType)
        {
            // The slice is keyed by point name and is taken at CurrentTime, which reads Times at
            // the current index.
            var slice = CalculatedResults.GetTimeSlice(traceType, CurrentTime);
            target.Clear();
            foreach (var point in points)
            {
                // The temperature goes on a copy made by Copy, so the layout points themselves
                // never get a temperature, and each call builds new copies.
                var copy = point.Copy();
                // A point missing from the slice is kept with a null temperature rather than
                // dropped, so the grid stays complete.
                copy.Temperature = slice.ContainsKey(point.Name) ? slice[point.Name].YValue : (double?)null;
                target.Add(copy);
            }
        }
    }
}
