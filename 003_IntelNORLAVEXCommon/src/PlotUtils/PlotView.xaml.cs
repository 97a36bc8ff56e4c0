/*
 * WPF control that shows a PlotModel through the OxyPlot chart named Chart. Every Model change
 * goes through OnPlotModelChange, which has Adapter build the OxyPlot model and subscribes to the
 * model's Invalidated event so later invalidations redraw the chart. The control exposes commands
 * to save the chart as an image, copy it to the clipboard and reset the axes. A tooltip lists each
 * series' value under the mouse, using Adapter to map screen points. Mouse gestures are replaced
 * so that a left press draws a zoom rectangle and right or middle clicks do nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Intel.NORLAVEX.Common.Commands;
using Microsoft.Win32;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Wpf;

namespace Intel.NORLAVEX.Common.PlotUtils
{
    /// <summary>
    ///     Interaction logic for PlotView.xaml
    /// </summary>
    public partial class PlotView : UserControl
    {
        /// <summary>
        /// The change callback catches values set by bindings or XAML, which call SetValue directly
        /// and skip the CLR setter below.
        /// </summary>
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register("Model", typeof (PlotModel), typeof (PlotView),
                                        new PropertyMetadata(null, OnModelLoaded));

        /// <summary>
        /// OnPlotModelChange and UpdateToolTip both go through this adapter, so a replacement must
        /// be assigned before Model is set.
        /// </summary>
        public IPlotAdapter Adapter = new OxyPlotAdapter();

        /// <summary>
        /// DataContext is the control itself so the XAML can bind to the commands; they are created
        /// before InitializeComponent because the command properties raise no change notification.
        /// </summary>
        public PlotView()
        {
            DataContext = this;
            SaveToImage = new DelegateCommand(x => DoSaveToImage(x), x => true);
            CopyToClipboard = new DelegateCommand(x => DoCopyToClipboard(x), x => true);
            ZoomToFit = new DelegateCommand(x => DoZoomToFit(x), CanZoomToFit);
            InitializeComponent();
            // Must follow InitializeComponent, which creates Chart.
            SetMouseGestureToOxyPlotView();
        }

        public PlotModel Model
        {
            get { return (PlotModel)GetValue(ModelProperty); }
            set
            {
                SetValue(ModelProperty, value);
                OnPlotModelChange();
            }
        }

        /// <summary>
        /// Rebuilds Chart.Model from the current Model, even when that is null, then forces a full
        /// redraw.
        /// </summary>
        private void OnPlotModelChange()
        {
            Chart.Model = (OxyPlot.PlotModel)Adapter.CreatePlotModel(Model);
            if (Model != null)
            {
                Model.Invalidated += InvalidatePlot;
            }
            Chart.InvalidatePlot(true);
        }

        /// <summary>
        /// The legend is shown only for the capture and then restored. A cancelled dialog returns
        /// false or null, and nothing is written.
        /// </summary>
        private void DoSaveToImage(object obj)
        {
            var recoverLegend = false;
            if (!Chart.Model.IsLegendVisible)
            {
                recoverLegend = true;
                Chart.Model.IsLegendVisible = true;
            }
            BitmapSource image = GetChartBitmap();
            if (recoverLegend)
            {
                Chart.Model.IsLegendVisible = false;
            }

            System.IO.Stream fs;
            var saveDlg = new SaveFileDialog();
            saveDlg.Filter = "png files (*.png)|*.png|jpeg files (*.jpeg)|*.jpeg";
            saveDlg.FilterIndex = 0;
            saveDlg.RestoreDirectory = true;
            var retVal = saveDlg.ShowDialog();
            if (retVal == false || retVal == null)
            {
                return;
            }

            fs = saveDlg.OpenFile();
            if (fs == null)
            {
                MessageBox.Show("Failed to open/create file");
                return;
            }

            // FilterIndex is 1-based: index 1 (the png entry) and the initial 0 choose PNG, and
            // index 2 chooses JPEG. The encoder depends only on the filter, not on the typed file
            // extension.
            if (saveDlg.FilterIndex <= 1)
            {
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(image));
                encoder.Save(fs);
            }
            else
            {
                var encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(image));
                encoder.Save(fs);
            }
            fs.Close();
        }

        private bool CanZoomToFit(object arg)
        {
            if (Chart.Model != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Resets every axis to its automatic range, then redraws.
        /// </summary>
        private void DoZoomToFit(object obj)
        {
            foreach (OxyPlot.Axes.Axis axis in Chart.Model.Axes)
            {
                axis.Reset();
            }
            InvalidatePlot();
        }

        private void DoCopyToClipboard(object obj)
        {
            BitmapSource bm = GetChartBitmap();
            Clipboard.SetImage(bm);
        }

        /// <summary>
        /// The size comes from the whole control's descendant bounds, truncated to whole pixels, so
        /// bounds of 400.7 by 300.2 give a 400 by 300 image on white at 96 dpi.
        /// </summary>
        private BitmapSource GetChartBitmap()
        {
            Rect bounds = VisualTreeHelper.GetDescendantBounds(this);

            BitmapSource image = PngExporter.ExportToBitmap(Chart.Model, (int)bounds.Width, (int)bounds.Height, OxyColors.White, 96);
            return image;
        }

        private static void OnModelLoaded(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var plotView = d as PlotView;
            plotView.OnPlotModelChange();
        }

        public void InvalidatePlot()
        {
            Chart.InvalidatePlot(true);
        }

        /// <summary>
        /// Replaces the default controller, so any other default gestures are gone. Right clicks
        /// and single middle clicks are bound to DoNothing, so they are consumed without effect.
        /// </summary>
        private void SetMouseGestureToOxyPlotView()
        {
            Chart.Controller = new PlotController();
            Chart.Controller.Bind(new OxyMouseDownGesture(OxyMouseButton.Right), new DelegateViewCommand<OxyMouseDownEventArgs>(DoNothing));
            Chart.Controller.Bind(new OxyMouseDownGesture(OxyMouseButton.Left), PlotCommands.ZoomRectangle);
            Chart.Controller.Bind(new OxyMouseDownGesture(OxyMouseButton.Middle, OxyModifierKeys.None, 1), new DelegateViewCommand<OxyMouseDownEventArgs>(DoNothing));
        }

        private void DoNothing(IView View, IController Controller, OxyMouseDownEventArgs Args)
        {
        }

        private void OnPlotToolTipOpening(object sender, ToolTipEventArgs e)
        {
            if (Model == null)
                return;
            UpdateToolTip();
        }

        /// <summary>
        /// The tooltip is closed, refilled for the new position and reopened only if there is text,
        /// so it follows the mouse and stays hidden where no series has a value.
        /// </summary>
        private void OnChartMouseMove(object sender, MouseEventArgs e)
        {
            (Chart.ToolTip as ToolTip).IsOpen = false;
            UpdateToolTip();
            if (!string.IsNullOrEmpty(YValuesToolTipText.Text))
            {
                (Chart.ToolTip as ToolTip).IsOpen = true;
            }
        }

        /// <summary>
        /// Produces a bold "X:" header with the x coordinate rounded to two places (3.14159 shows
        /// as 3.14). Each series then gets a line with its name in bold and its value rounded the
        /// same way. Setting Text to empty first clears the inlines from the last call.
        /// </summary>
        private void UpdateToolTip()
        {
            Point p = Mouse.GetPosition(Chart);
            YValuesToolTipText.Text = string.Empty;
            Dictionary<string, double> seriesPositions = Adapter.GetSeriesPositionsAt(p);
            if ((seriesPositions == null) || (seriesPositions.Count == 0))
            {
                return;
            }
            //Header bold
            YValuesToolTipText.Inlines.Add(new Run("X: ") { FontWeight = System.Windows.FontWeights.Bold });
            Point xPoint = Adapter.ScreenPointToChartPoint(p);
            YValuesToolTipText.Inlines.Add(Math.Round(xPoint.X, 2).ToString() + "\n");
            foreach (KeyValuePair<string, double> kvp in seriesPositions)
            {
                YValuesToolTipText.Inlines.Add(new Run("\n" + kvp.Key) { FontWeight = System.Windows.FontWeights.Bold });
                YValuesToolTipText.Inlines.Add(": " + Math.Round(kvp.Value, 2));
            }
        }

        private void OnChartMouseLeave(object sender, MouseEventArgs e)
        {
            (Chart.ToolTip as ToolTip).IsOpen = false;
        }

        /// <summary>
        /// Bound from XAML through the DataContext set in the constructor.
        /// </summary>
        public ICommand SaveToImage { get; protected set; }
        public ICommand CopyToClipboard { get; protected set; }
        public ICommand ZoomToFit { get; protected set; }

        private void OnChartUnloaded(object sender, RoutedEventArgs e)
        {
            (Chart.ToolTip as ToolTip).IsOpen = false;
        }
    }
}
