using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Win32;
using System.IO;
using Intel.NORLAVEX.PTherm.ViewModel;
using Intel.NORLAVEX.PTherm.Model;
using Intel.NORLAVEX.Common.PlotUtils;
using System.Windows.Media.TextFormatting;
using System.Windows.Interop;
using System.Xml.Serialization;
using System.Windows.Markup;
using System.Windows.Ink;
namespace Intel.NORLAVEX.PTherm
{
    public partial class ResultsPlot : UserControl
    {
        protected Results mResults;
        PlotViewModel mPlotViewModel;
        // Constructor
        public ResultsPlot(Results results)
        {
            // Model
            mResults = results;
            mPlotViewModel = new PlotViewModel(results);
            // View
            InitializeComponent();
            FilesList.DataContext = mPlotViewModel;
            ItemsList.DataContext = mPlotViewModel;
            Chart.Model = mPlotViewModel.PlotModel;
            // Assign converter functions
            FilesList.StringConveter = (obj) => 
            {
                // Only string items get a display name; any other item yields null.
                if (!(obj is string))
                    return null;
                try
                {
                    return System.IO.Path.GetFileName(obj as string);
                }
                catch
                {
                    // GetFileName throws on a path holding invalid characters, so the whole string
                    // is shown instead of failing the list.
                    return obj as string;
                }
            };
            ItemsList.StringConveter = (obj) =>
            {
                if (obj is PlotSeries)
                    return (obj as PlotSeries).Title;
                else
                    return null;
            };
        }

        // GUI events
        private void OnFileSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Get the selected file path
            var fullpath = (string)FilesList.SelectedItem;

            // If empty selection, plot nothingl
            if (string.IsNullOrEmpty(fullpath))
                return;

            // Plot the file data
            DisplayFile(fullpath);
        }
        private void OnChangeDir(object sender, RoutedEventArgs e)
        {
            // Open a new file
            var dlg = new System.Windows.Forms.FolderBrowserDialog();
            if (mResults.InputDir != null)
                dlg.SelectedPath = mResults.InputDir;
            var result = dlg.ShowDialog();
            if (result != System.Windows.Forms.DialogResult.OK)
                return;
            // Cloned so the Results passed into the constructor keeps its own InputDir; from here
            // on this control works on its own copy.
            mResults = mResults.Clone();
            mResults.InputDir = dlg.SelectedPath;
            // The view model takes the new Results; the lists and chart are not touched here.
            mPlotViewModel.SetResults(mResults);
        }
        private void OnItemVisibilityChange(object sender, RoutedEventArgs e)
        {
            // Get the event source, e.g. the listboxitem
            var source = e.OriginalSource as FrameworkElement;
            // A Checked event can come from an element that is not a FrameworkElement; those are
            // ignored.
            if (source == null)
                return;

            // Get thr source's data context: 
            // (The data context will be the PlotSeries that was used to populate the list
            // box. Using the XAML UpdateSourceTrigger=PropertyChanged on the CheckBox
            // binding will ensure the IsVisible property will be up to date.
            // (we dont have to do anything here excepet update the LineSeries object,
            // the LineSeries object just holds a reference to the PlotSeries's Points
            var item = source.DataContext as PlotSeries;

            // Sanity
            if (item == null)
                return;

            // The CheckBox binding has already written IsVisible, so only the chart line needs
            // syncing here.
            item.Line.IsVisible = item.IsVisible;
        }
        private void OnAddFile(object sender, RoutedEventArgs e)
        {
            // Open a new file
            var dlg = new Microsoft.Win32.OpenFileDialog() { Filter = "CSV files|*.csv" };
            var result = dlg.ShowDialog();
            if (result != true)
                return;
            var fullpath = dlg.FileName;
            // Add it to the list
            mPlotViewModel.Files.Add(fullpath);
            // Selecting the new file raises OnFileSelectionChanged, which plots it.
            FilesList.SelectedItem = fullpath;
            FilesList.ScrollIntoView(fullpath);
        }

        // Other
        private void DisplayFile(string fullpath)
        {
            // Load the data
            try
            {
                using (var c = new Intel.NORLAVEX.Common.Utilities.WaitCursor())
                {
                    // Setting SelectedFile loads the file, and load errors surface here as
                    // exceptions; on failure the message is shown and the chart keeps its previous
                    // series.
                    mPlotViewModel.SelectedFile = fullpath;
                }
            }
            catch (Exception e) 
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Update the filtered list datacontext
            ItemsList.DataContext = null;
            // Clearing the DataContext first makes the bindings refresh even though it is the same
            // view model object, so the Series list shows the newly loaded file.
            ItemsList.DataContext = mPlotViewModel;
             
            using (new Intel.NORLAVEX.Common.Utilities.WaitCursor())
            {
                // Create new series
                mPlotViewModel.PlotModel.Series.Clear();
                // Each series gets a fresh LineSeries, and its visibility is copied from the
                // PlotSeries so a box unchecked in the list stays hidden on the chart.
                foreach (var s in mPlotViewModel.Series)
                {
                    s.Line = NewSeries(s.Title, s.Points, s.Color, s.IsDashed);
                    s.Line.IsVisible = s.IsVisible;
                    mPlotViewModel.PlotModel.Series.Add(s.Line);
                }
            }
        }

        // Create a new line series from LINQ results
        private LineSeries NewSeries(string title, PointCollection points, Color color, bool is_dashed)
        {
            var series = new LineSeries
            {
                Title = title,
                Color = color,
                ItemsSource = points,
                DataFieldX = "X",
                DataFieldY = "Y"
            };
            if (is_dashed)
                series.Dashes = new double[] { 3 };
            return series;
        }

        // Save to image support
        private void OnSaveToImage(object sender, ExecutedRoutedEventArgs e)
        {
            // The routed command is forwarded to the PlotView's own command, with the sender
            // passed as its parameter.
            Chart.SaveToImage.Execute(sender);
        }
        private void SaveToImageCanExec(object sender, CanExecuteRoutedEventArgs e)
        {
            // Only if a file is selected
            if (FilesList.SelectedIndex != -1)
            {
                // A selected index other than -1 means a file is selected.
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }
        private void OnCopyPlotToImage(object sender, ExecutedRoutedEventArgs e)
        {
            Chart.CopyToClipboard.Execute(sender);
        }
        private void CanCopyPlotToClipBoard(object sender, CanExecuteRoutedEventArgs e)
        {
            // Copy is allowed under the same rule as save: only while a file is selected.
            SaveToImageCanExec(sender, e);
        }
    }



}
