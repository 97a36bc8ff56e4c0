namespace Intel.NORLAVEX.TTC.Views
{
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows;
    using Intel.NORLAVEX.Common.Extensions;
    using DataModel = Intel.NORLAVEX.TTC.ViewModels.ResultsViewModel;

    /// <summary>
    /// Main Results View for the Results Tool.
    /// </summary>
    public partial class ResultsView : Intel.NORLAVEX.Common.Views.ViewBase, Intel.NORLAVEX.Framework.IMenuProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ResultsView" /> class.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        public ResultsView(Intel.NORLAVEX.TTC.ViewModels.ResultsViewModel viewModel)
        {
            // Every command is created before SetViewModel and InitializeComponent, so the menu
            // items built below bind to commands that already exist.
            this.ResetChartedTracesCommand = new Intel.NORLAVEX.Common.Commands.DelegateCommand(this.DoResetChartedTraces, param => true);
            this.AddResultsCommand = new Intel.NORLAVEX.Common.Commands.DelegateCommand(this.DoAddResults, this.CanDoAddResults);
            this.ShowTemperaturePlotsCommand = new Intel.NORLAVEX.Common.Commands.DelegateCommand(this.DoShowTemperaturePlots, this.CanDoShowTemperaturePlots);
            this.SaveTraceSelectionsCommand = new Intel.NORLAVEX.Common.Commands.DelegateCommand(this.DoSaveTraceSelections, param => true);
            this.ResetTraceSelectionsCommand = new Intel.NORLAVEX.Common.Commands.DelegateCommand(this.DoResetTraceSelections, param => true);
            this.ResetAxesCommand = new Intel.NORLAVEX.Common.Commands.DelegateCommand(this.DoResetAxes, param => true);
            // The view model is set before InitializeComponent, so the markup and the DataContext
            // binding made below see it when they are created.
            this.SetViewModel(viewModel);
            this.InitializeComponent();

            this.MenuContainer = new Framework.MenuContainer();

            // MenuContainer is filled here in the constructor, so the menus exist as soon as the
            // view is built.
            this.MenuContainer[Framework.MenuRegions.VIEW] = new[]
                {
                new MenuItem()
                    {
                        Header = "Chart Additional Saved Results",
                        Command = this.AddResultsCommand,
                        ToolTip = "Add existing saved results to current chart (max of 3 results charted)."
                    }
                };

            // This item is kept in a local so that its IsChecked can be bound to the view model
            // once the settings array is built; the other toggles carry no binding.
            var displayPowerProfileTracesMenuItem = new MenuItem
                                                        {
                                                            Header = "Display Power Profile Traces",
                                                            IsCheckable = true,
                                                            ToolTip = "Display Power Profile Traces",
                                                        };

            this.MenuContainer[Framework.MenuRegions.OPTIONS] = new[]
                                                                    {
                                                                        displayPowerProfileTracesMenuItem,
                                                                        new MenuItem
                                                                        {
                                                                                Header = "Display Ambient Temperature Trace",
                                                                                IsCheckable = true,
                                                                                IsChecked = false,
                                                                                ToolTip = "Display Ambient Temperature Trace",
                                                                            },
                                                                            new MenuItem
                                                                            {
                                                                                Header = "Display X-Axis(Time) Grid Lines",
                                                                                IsCheckable = true,
                                                                                IsChecked = false,
                                                                                ToolTip = "Display X-Axis(Time) Grid Lines",
                                                                            },
                                                                            new MenuItem
                                                                            {
                                                                                Header = "Display Left Y-Axis(Temperature) Grid Lines",
                                                                                IsCheckable = true,
                                                                                IsChecked = false,
                                                                                ToolTip = "Display Left Y-Axis(Temperature) Grid Lines",
                                                                            },
                                                                            new MenuItem
                                                                            {
                                                                                Header = "Display Right Y-Axis(Power) Grid Lines",
                                                                                IsCheckable = true,
                                                                                IsChecked = false,
                                                                                ToolTip = "Display Right Y-Axis(Power) Grid Lines",
                                                                            },
                                                                            new MenuItem
                                                                            {
                                                                                Header = "Save Trace Selections",
                                                                                Command = this.SaveTraceSelectionsCommand,
                                                                                ToolTip = "Save current set of selected traces, so that they will be shown later.",
                                                                            },                 
                                                                                new MenuItem
                                                                            {
                                                                                Header = "Reset Trace Selections to Default",
                                                                                Command = this.ResetTraceSelectionsCommand,
                                                                                ToolTip = "Reset selected traces to factory defaults.",
                                                                            },
                                                                
                                                                    };
            // The binding source is read from DataContext once, at this point, so a later Update
            // with a new view model does not move this binding to the new model.
            displayPowerProfileTracesMenuItem.SetBinding(
                MenuItem.IsCheckedProperty,
                new Binding("DisplayPowerProfileTraces") { Mode = BindingMode.TwoWay, Source = this.DataContext });

            this.MenuContainer[Framework.MenuRegions.TOOLS] = new Control[]
                {

                    new MenuItem()
                        {
                            Header = "Skin Point Temperature Plots",
                            Icon = Common.Utilities.WPFUtils.GetImage("/Common;component/Images/16x16/skin-temperature.png"),
                            Command = this.ShowTemperaturePlotsCommand,
                            ToolTip = "Display the temperature plots for front and back skin points."
                        },
                    new Separator(), 
                    new MenuItem()
                        {
                            Header = "Reset Charted Traces",
                            Command = this.ResetChartedTracesCommand,
                            ToolTip = "Resets the charted traces to be the hottest Thermal Sensor, Front Skin Point, Back Skin Point and highest Power Source."
                        },
                    new MenuItem()
                        {
                            Header = "Reset Axes",
                            Command = this.ResetAxesCommand,
                            ToolTip = "Resets the maximum and minimum axis values to best fit the current traces."
                        }


                };

            // Update sets the view model a second time, but it also hooks the collection event,
            // attaches the plot model to the chart and resets the traces, which the constructor
            // needs.
            this.Update(viewModel);
        }

        /// <summary>
        /// Update the view using a new view model.
        /// </summary>
        /// <param name="newmodel">The new view model instance.</param>
        public void Update(Intel.NORLAVEX.TTC.ViewModels.ResultsViewModel newmodel)
        {
            this.SetViewModel(newmodel);
            // An anonymous delegate is attached on every call and is never removed, so each
            // earlier list keeps a handler that points back to this view.
            this.ResultsViewModel.CalculatedResultsList.CollectionChanged += delegate
                {
                    // The result of CanExecute is thrown away; the call only queries the command
                    // and refreshes nothing by itself.
                    this.AddResultsCommand.CanExecute(null);
                };
            // The chart is pointed at the new view model's plot model before the traces are reset,
            // so the reset acts on the model that is now on screen.
            this.Chart.Model = this.ResultsViewModel.PlotModel;
            this.DoResetChartedTraces(null);
        }

        /// <summary>
        /// Gets or sets the ResetChartedTracesCommand.
        /// </summary>
        /// <value>
        /// The command.
        /// </value>
        public ICommand ResetChartedTracesCommand { get; set; }

        /// <summary>
        /// Gets or sets the Add results command.
        /// </summary>
        /// <value>
        /// The Add command.
        /// </value>
        public ICommand AddResultsCommand { get; set; }

        /// <summary>
        /// Gets or sets the Show Temperature Plots Command.
        /// </summary>
        /// <value>
        /// The Show Temperature Plots Command.
        /// </value>
        public ICommand ShowTemperaturePlotsCommand { get; set; }

        /// <summary>
        /// Gets or sets the Set Save Trace Selections Command.
        /// </summary>
        /// <value>
        /// The Save Trace Selections Command.
        /// </value>
        public ICommand SaveTraceSelectionsCommand { get; set; }

        /// <summary>
        /// Gets or sets the Set Reset Trace Selections Command.
        /// </summary>
        /// <value>
        /// The Reset Trace Selections Command.
        /// </value>
        public ICommand ResetTraceSelectionsCommand { get; set; }

        /// <summary>
        /// Gets or sets the Set Reset Axes Command.
        /// </summary>
        /// <value>
        /// The Reset Axes Command.
        /// </value>
        public ICommand ResetAxesCommand { get; set; }

        /// <summary>
        /// Gets the results view model.
        /// </summary>
        /// <value>
        /// The results view model.
        /// </value>
        public DataModel ResultsViewModel
        {
            get
            {
                // This is null when ViewModel is not a ResultsViewModel, and members that
                // dereference it would then throw.
                return this.ViewModel as DataModel;
            }
        }

        /// <summary>
        /// Gets or sets the Skin Point Temperature Plots Window.
        /// </summary>
        /// <value>
        /// The Skin Point Temperature Plots Window.
        /// </value>
        public Controls.IntelWindow TemperaturePlotsWindow { get; set; }

        /// <inheritdoc/>
        public Framework.MenuContainer MenuContainer { get; protected set; }

        #region Event Handlers

        /// <summary>
        /// Handle's the reset charted traces command.
        /// </summary>
        /// <param name="param">The command parameter.</param>
        private void DoResetChartedTraces(object param)
        {
            this.ResultsViewModel.ResetChartedTraces();
        }

        /// <summary>
        /// Determines whether [can add results] [the specified parameter].
        /// </summary>
        /// <param name="param">The parameter.</param>
        private bool CanDoAddResults(object param)
        {
            // The main result counts toward the limit, so at most three results, including the one
            // just calculated, are ever charted.
            return this.ResultsViewModel.CalculatedResultsList.Count < 3;
        }

        /// <summary>
        /// Handle's the add existing results to chart command.
        /// </summary>
        /// <param name="param">The command parameter.</param>
        private void DoAddResults(object param)
        {
            // The file dialog opens in the user's results folder and shows only files with the
            // results extension.
            string resultsFolderPath = Intel.NORLAVEX.Common.Utilities.FileUtilities.GetUserFolder(Intel.NORLAVEX.Common.ConfigSettings.ResultsFolderName);
            string fileName = this.ShowOpenFileDialog(
                "Open Existing Results",
                string.Format("Result Files|*.{0}", Common.ConfigSettings.ResultsFileExtension),
                resultsFolderPath);

            // A null file name means the dialog was cancelled, and then nothing is loaded.
            if (fileName == null)
            {
                return;
            }

            var newResults = new TTC.Models.Results.CalculatedResults();
            // Only InvalidDataException is caught and shown to the user; any other exception
            // thrown by Load is passed on to the caller.
            try
            {
                newResults.Load(fileName);
            }
            catch (System.IO.InvalidDataException e)
            {
                // The error is shown through the message box service from the service locator, and
                // no results are added.
                Intel.NORLAVEX.Common.Utilities.ServiceLocator.Get<Common.Interfaces.IMessageBoxService>().
                    ShowError("Problem loading results", e.Message, e);
                return;
            }

            this.ResultsViewModel.AddCalculatedResults(newResults);
            // As in Update, the return value is discarded.
            this.AddResultsCommand.CanExecute(null);
        }

        /// <summary>
        /// Determines whether [can do show temperature plots] [the specified parameter].
        /// </summary>
        /// <param name="param">The parameter.</param>
        /// <returns>
        ///   <c>true</c> if [can do show temperature plots] [the specified parameter]; otherwise, <c>false</c>.
        /// </returns>
        private bool CanDoShowTemperaturePlots(object param)
        {
            // The plots show one result set, so the command is enabled only while a single result
            // is charted and no others are laid over it.
            return this.ResultsViewModel.CalculatedResultsList.Count == 1;
        }

        /// <summary>
        /// Does the show temperature plots.
        /// </summary>
        /// <param name="param">The parameter.</param>
        private void DoShowTemperaturePlots(object param)
        {
            // At most one plots window is open at a time; asking again restores it if minimized
            // and brings it to the front.
            if (this.TemperaturePlotsWindow != null)
            {
                if (this.TemperaturePlotsWindow.WindowState == WindowState.Minimized)
                    this.TemperaturePlotsWindow.WindowState = WindowState.Normal;
                this.TemperaturePlotsWindow.Activate();
                return;
            }

            // The plots window is built from the main result, not from any overlays.
            var temperaturePlotsView = new SkinPointTemperaturePlotsView(this.ResultsViewModel.MainCalculatedResults);

            this.TemperaturePlotsWindow = new Controls.IntelWindow(temperaturePlotsView, this);
            this.TemperaturePlotsWindow.SizeToContent = SizeToContent.WidthAndHeight;
            // The field is cleared when the window closes, so the next request builds a new window
            // rather than using a closed one.
            this.TemperaturePlotsWindow.Closed += delegate
                {
                    this.TemperaturePlotsWindow = null;
                };
            this.TemperaturePlotsWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.TemperaturePlotsWindow.Show();
        }

        private void DoSaveResultsAs(object param)
        {
            // This is a hard cast, so it throws when ViewModel is not a ResultsViewModel, whereas
            // the ResultsViewModel property would return null.
            var vm = (DataModel)this.ViewModel;
            string folderPath = vm.MainCalculatedResults.FolderPath;
            string fileName = vm.MainCalculatedResults.FileName;
            // Null means the dialog was cancelled, and then nothing is saved.
            string fullFileName = this.ShowSaveFileDialog(
                "Save Results",
                string.Format("Power Profile|*.{0}", Common.ConfigSettings.PowerProfileFileExtension),
                folderPath,
                fileName);

            if (fullFileName == null)
            {
                return;
            }

            vm.SaveResultsAs(fullFileName);
        }

        private void DoSaveTraceSelections(object param)
        {
            var vm = (DataModel)this.ViewModel;
            string folderPath = vm.MainCalculatedResults.FolderPath;
            string fileName = vm.MainCalculatedResults.FileName;
            string fullFileName = this.ShowSaveFileDialog(
                "Save Trace Selections",
                string.Format("Power Profile|*.{0}", Common.ConfigSettings.PowerProfileFileExtension),
                folderPath,
                fileName);


        }

        private void DoResetTraceSelections(object param)
        {
            var vm = (DataModel)this.ViewModel;
            string folderPath = vm.MainCalculatedResults.FolderPath;
            string fileName = vm.MainCalculatedResults.FileName;
            string fullFileName = this.ShowSaveFileDialog(
                "Reset Trace Selections to Default",
                string.Format("Power Profile|*.{0}", Common.ConfigSettings.PowerProfileFileExtension),
                folderPath,
                fileName);


        }

        private void DoResetAxes(object param)
        {
            var vm = (DataModel)this.ViewModel;
            string folderPath = vm.MainCalculatedResults.FolderPath;
            string fileName = vm.MainCalculatedResults.FileName;
            string fullFileName = this.ShowSaveFileDialog(
                    "Reset Axes",
                    string.Format("Power Profile|*.{0}", Common.ConfigSettings.PowerProfileFileExtension),
                    folderPath,
                    fileName);


        }

        /// <summary>
        /// View has been closed, so clean up resources.
        /// </summary>
        public override bool OnParentWindowClosing()
        {
            bool result = false;
            // The confirmation returns true for OK. Negating it gives true, which here means
            // cancel the close, only when the user picks Cancel.
            if (this.ResultsViewModel.ResultsNeedSaving)
            {
                result = !Common.Utilities.ServiceLocator.Get<Common.Interfaces.IMessageBoxService>().
                        ShowMessageWithConfirmation(
                            "Results Not Saved", 
                            "The current results have not been saved.\nClick 'Ok' to continue closing without saving or\nClick 'Cancel' to abort closing.", 
                            MessageBoxButton.OKCancel);
            }

            // The plots window is closed only when the close goes ahead, so cancelling leaves it
            // open.
            if (!result && this.TemperaturePlotsWindow != null)
                this.TemperaturePlotsWindow.Close();

            return result;
        }

        /// <inheritdoc/>
        public override void OnParentWindowStateChanged(WindowState windowState)
        {
            base.OnParentWindowStateChanged(windowState);
            // Only the Minimized and Normal states are passed to the plots window; Maximized
            // leaves it as it is.
            if (this.TemperaturePlotsWindow == null) return;
            if (windowState == WindowState.Minimized)
                this.TemperaturePlotsWindow.WindowState = WindowState.Minimized;
            if (windowState == WindowState.Normal)
                this.TemperaturePlotsWindow.WindowState = WindowState.Normal;
        }

        /// <summary>
        /// Invoked when an unhandled <see cref="E:System.Windows.Input.Mouse.MouseEnter" /> attached event reaches an element in its route that is derived from this class. Implement this method to add class handling for this event.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.Input.MouseEventArgs" /> that contains the event data.</param>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            // Dropping is turned back on whenever the mouse enters the view, which undoes a
            // rejection from DragEnter or a drag that began on this chart.
            this.Chart.AllowDrop = true;
        }

        /// <summary>
        /// Handle's the chart's drag enter event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="dragEventArgs">The <see cref="DragEventArgs" /> instance containing the event data.</param>
        private void ChartOnDragEnter(object sender, DragEventArgs dragEventArgs)
        {
            var data = (TTC.Interfaces.Results.ICalculatedResults)dragEventArgs.Data.GetData("Results");

            // A drop is allowed only when the data carries results, fewer than three are charted,
            // and no charted result has the same file name.
            this.Chart.AllowDrop = data != null && this.ResultsViewModel.CalculatedResultsList.Count < 3 &&
                                   !this.ResultsViewModel.CalculatedResultsList.Contains(item => item.FileName == data.FileName);
        }

        /// <summary>
        /// Handle chart drop event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="dragEventArgs">The <see cref="DragEventArgs" /> instance containing the event data.</param>
        private void ChartOnDrop(object sender, DragEventArgs dragEventArgs)
        {
            var data = (TTC.Interfaces.Results.ICalculatedResults)dragEventArgs.Data.GetData("Results");
            // The same checks are made again at drop time, and the main result itself is also
            // refused.
            if (data == null || data == this.ResultsViewModel.MainCalculatedResults || this.ResultsViewModel.CalculatedResultsList.Count == 3 ||
                this.ResultsViewModel.CalculatedResultsList.Contains(item => item.FileName == data.FileName))
            {
                return;
            }

            // A copy is added, so the dragged object is never shared with the view that supplied
            // it.
            this.ResultsViewModel.AddCalculatedResults(data.Copy());
        }

        /// <summary>
        /// Handle's the chart's mouse move event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="mouseEventArgs">The <see cref="MouseEventArgs" /> instance containing the event data.</param>
        private void ChartOnMouseMove(object sender, MouseEventArgs mouseEventArgs)
        {
            if (mouseEventArgs.LeftButton != MouseButtonState.Pressed) return;
            // Drop is turned off while this chart's own drag runs, so the main result cannot be
            // dropped back onto the chart it came from.
            this.Chart.AllowDrop = false;
            var data = new DataObject();
            data.SetData("Results", this.ResultsViewModel.MainCalculatedResults);
            // DoDragDrop blocks until the drag ends, and only then is drop turned back on.
            DragDrop.DoDragDrop(this.Chart, data, DragDropEffects.Copy);
            this.Chart.AllowDrop = true;
        }

        /// <summary>
        /// Save and Save As both open the Save As dialog.
        /// </summary>
        private void OnSave(object sender, ExecutedRoutedEventArgs e)
        {
            this.DoSaveResultsAs(null);
        }

        private void OnSaveAs(object sender, ExecutedRoutedEventArgs e)
        {
           this.DoSaveResultsAs(null);
        }

        #endregion
    }
}
