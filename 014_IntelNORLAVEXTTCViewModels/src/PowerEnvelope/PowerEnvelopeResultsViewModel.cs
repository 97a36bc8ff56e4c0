namespace Intel.NORLAVEX.TTC.ViewModels.PowerEnvelope
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows.Input;

    using Intel.NORLAVEX.Common;
    using Intel.NORLAVEX.Common.Commands;
    using Intel.NORLAVEX.Common.Interfaces;
    using Intel.NORLAVEX.Common.Models;
    using Intel.NORLAVEX.TTC.Models.PowerEnvelope;

    /// <summary>
    /// Chart of a power envelope: each threshold's time-to-threshold (log axis) against the swept
    /// power, with the thresholds that gave no curve listed apart.
    /// </summary>
    public class PowerEnvelopeResultsViewModel : ChartViewModelBase
    {
        private const string PRIMARY_Y_AXIS = "PrimaryYAxis";

        private PowerEnvelopeResults _Results;

        public PowerEnvelopeResultsViewModel()
        {
            BelowThreshold = new List<string>();
            ZeroTimeTo = new List<string>();
            ExportCSVCommand = new DelegateCommand(DoExportCSV, param => Results != null);
        }

        /// <summary>
        /// Setting the results rebuilds the charted series and the two lists.
        /// </summary>
        public PowerEnvelopeResults Results
        {
            get { return _Results; }
            set
            {
                _Results = value;
                var dataSets = _Results != null ? _Results.DataSets : new List<PowerEnvelopeDataSet>();
                BelowThreshold = dataSets.Where(x => x.TimeToResultsType == TimeToResultsType.ResultsBelowThreshold).Select(x => x.TraceName).ToList();
                ZeroTimeTo = dataSets.Where(x => x.TimeToResultsType == TimeToResultsType.AllZeroTimeTo).Select(x => x.TraceName).ToList();
                ChartAllDefaultSeries();
                NotifyPropertyChanged("Results");
            }
        }

        /// <summary>
        /// Thresholds never reached within the sweep.
        /// </summary>
        public ICollection<string> BelowThreshold { get; protected set; }

        /// <summary>
        /// Thresholds already passed by the baseline alone.
        /// </summary>
        public ICollection<string> ZeroTimeTo { get; protected set; }

        /// <summary>
        /// Writes the results as CSV to the path given as parameter, or to one the user picks.
        /// </summary>
        public ICommand ExportCSVCommand { get; protected set; }

        protected override void ChartAllDefaultSeries(bool usePrefs = true)
        {
            ChartedSeriesCollection.Clear();
            if (Results == null)
            {
                SetYAxisMaximumAndMinimums();
                return;
            }

            int index = 0;
            foreach (var dataSet in Results.DataSets.Where(x => x.TraceData != null && x.TraceData.Count > 0))
            {
                int style = 1 + index++ % (Constants.LineStyleNames.Length - 1);
                ChartedSeriesCollection.Add(new ObservableSeries
                {
                    Name = dataSet.TraceName,
                    Title = dataSet.TraceName,
                    Type = ObservableSeriesType.Line,
                    // The axis is logarithmic, so only positive times are drawn.
                    DataSeries = dataSet.TraceData.Where(x => x.YValue > 0).Cast<IDataPoint>().ToList(),
                    AxisName = PRIMARY_Y_AXIS,
                    PolylineStyle = Constants.LineStyleNames[style],
                    LegendItemStyle = Constants.LineLegendStyleNames[style],
                    Tag = dataSet
                });
            }

            SetYAxisMaximumAndMinimums();
        }

        /// <summary>
        /// X spans the sweep; Y spans the decades holding the times, kept above zero.
        /// </summary>
        protected override void SetYAxisMaximumAndMinimums()
        {
            var points = ChartedSeriesCollection.SelectMany(x => x.DataSeries).ToList();
            if (Results != null)
            {
                CurrentXAxisMinimum = Results.SweepLowerLimit;
                CurrentXAxisMaximum = Results.SweepUpperLimit;
            }

            if (points.Count == 0)
            {
                CurrentPrimaryYAxisMinimum = null;
                CurrentPrimaryYAxisMaximum = null;
                return;
            }

            CurrentPrimaryYAxisMinimum = Math.Pow(10, Math.Floor(Math.Log10(points.Min(x => x.YValue))));
            CurrentPrimaryYAxisMaximum = Math.Pow(10, Math.Ceiling(Math.Log10(points.Max(x => x.YValue))));
        }

        private void DoExportCSV(object param)
        {
            var path = param as string ?? AskCsvPath();
            if (path == null)
                return;

            try
            {
                File.WriteAllText(path, Results.CreateCsvPowerEnvelopeResults());
            }
            catch (Exception ex)
            {
                ShowError("Error exporting power envelope results", ex.Message, ex);
            }
        }

        private string AskCsvPath()
        {
            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                Title = "Export Power Envelope Results",
                Filter = "CSV Files|*.csv",
                InitialDirectory = Results.FolderPath,
                FileName = Path.ChangeExtension(Results.FileName ?? "PowerEnvelopeResults", ".csv")
            };
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }
    }
}
