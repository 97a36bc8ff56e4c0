/*
 * Code-behind for a WPF view that charts power envelope results. Whenever a non-null
 * PowerEnvelopeResultsViewModel becomes the DataContext, it builds a fresh PlotModel with two axes
 * and a legend. The logarithmic left axis and the linear bottom axis are bound to the view model's
 * axis limits and grid-line flags. Once the Chart control has loaded, the view model's
 * ChartedSeriesCollection is attached and a text annotation listing below-threshold and zero
 * time-to entries is drawn; that annotation is redrawn on later view model changes. Each rebuild
 * also replaces MenuContainer with a Tools menu for CSV export and an Options menu of grid-line
 * toggles bound two-way to the view model.
 */
using Intel.NORLAVEX.Common.PlotUtils;
using Intel.NORLAVEX.Common.Utilities.Binding;
using Intel.NORLAVEX.Framework;
using Intel.NORLAVEX.TTC.ViewModels.PowerEnvelope;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Intel.NORLAVEX.TTC.Views.PowerEnvelope
{
    public partial class PowerEnvelopeResultsView: IMenuProvider
    {
        /// <summary>
        /// Registered with Visible as the default and no change callback, so setting it only stores
        /// the value for whatever binds to it; the other two visibility properties below follow the
        /// same pattern.
        /// </summary>
        public static readonly DependencyProperty PowerEnvelopeHeaderVisibilityProperty = DependencyProperty.Register(
            "PowerEnvelopeHeaderVisibility", typeof (Visibility), typeof (PowerEnvelopeResultsView), new PropertyMetadata(Visibility.Visible));

        public Visibility PowerEnvelopeHeaderVisibility
        {
            get { return (Visibility)GetValue(PowerEnvelopeHeaderVisibilityProperty); }
            set { SetValue(PowerEnvelopeHeaderVisibilityProperty, value); }
        }

        public static readonly DependencyProperty ParametersVisibilityProperty = DependencyProperty.Register(
            "ParametersVisibility", typeof (Visibility), typeof (PowerEnvelopeResultsView), new PropertyMetadata(Visibility.Visible));

        public Visibility ParametersVisibility
        {
            get { return (Visibility)GetValue(ParametersVisibilityProperty); }
            set { SetValue(ParametersVisibilityProperty, value); }
        }

        public static readonly DependencyProperty ResultsFilePathVisibilityProperty = DependencyProperty.Register(
            "ResultsFilePathVisibility", typeof(Visibility), typeof(PowerEnvelopeResultsView), new PropertyMetadata(Visibility.Visible));

        public Visibility ResultsFilePathVisibility
        {
            get { return (Visibility)GetValue(ResultsFilePathVisibilityProperty); }
            set { SetValue(ResultsFilePathVisibilityProperty, value); }
        }

        public PowerEnvelopeResultsView()
        {
            // Subscribed before InitializeComponent, so a DataContext assigned while the XAML
            // loads still reaches OnDataContextChanged.
            DataContextChanged += OnDataContextChanged;
            InitializeComponent();
        }

        /// <summary>
        /// The getter returns null whenever the DataContext is anything other than this view model
        /// type. The setter writes the DataContext, which raises DataContextChanged and so triggers
        /// the full rebuild in OnDataContextChanged.
        /// </summary>
        public PowerEnvelopeResultsViewModel PowerEnvelopeResultsViewModel
        {
            get { return DataContext as PowerEnvelopeResultsViewModel; }
            set { DataContext = value; }
        }

        /// <summary>
        /// Replaced only when a non-null view model arrives; a null DataContext returns early, so
        /// the previous menu object stays in place.
        /// </summary>
        public MenuContainer MenuContainer { get; protected set; }

        /// <summary>
        /// Rebuilds the chart, its hooks and the menus for the new DataContext. Every step after
        /// the null check dereferences the view model, which is why the early return has to come
        /// first.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs before the null check, so SetViewModel also receives null when the DataContext
            // is cleared.
            SetViewModel(PowerEnvelopeResultsViewModel);

            if (PowerEnvelopeResultsViewModel == null)
            {
                return;
            }
            // A new model per view model means axes, legend and annotations from an earlier
            // DataContext are not carried over. The axis bindings built in InitAxes then target
            // the new view model.
            _PlotModel = new PlotModel();
            Chart.Model = this._PlotModel;
            InitPlotModel();

            // The handler is re-subscribed on every data-context change. The _chartLoadedDone flag
            // limits the series hookup to the first Loaded event for each view model.
            _chartLoadedDone = false;
            // Removing before adding keeps repeated DataContext changes from stacking several
            // Loaded handlers on the same Chart.
            Chart.Loaded -= OnChartLoaded;
            Chart.Loaded += OnChartLoaded;
            // Loaded has already fired for a chart that is on screen and will not fire again, so
            // the handler is invoked directly.
            if (Chart.IsLoaded)
            {
                OnChartLoaded(Chart, null);
            }

            PowerEnvelopeResultsViewModel.PropertyChanged += (s, args) => 
            {
                // Because && binds tighter than ||, a null property name (all properties changed)
                // redraws the annotation even before the chart has loaded, while a "Results"
                // change does so only after OnChartLoaded has run.
                if(args.PropertyName == null || args.PropertyName == "Results" && _chartLoadedDone)
                {
                    AddNoResultsAnnotations();
                }                
            };

            var menuContainer = new MenuContainer();

            menuContainer[MenuRegions.TOOLS] = new Control[]
            {
                new MenuItem()
                {
                    Header = "Export Results (.csv)...",
                    Command = PowerEnvelopeResultsViewModel.ExportCSVCommand,
                    ToolTip = "Export power envelope data to a .csv file."
                }
            };

            // Each item is checkable; the bindings below link its IsChecked to one grid-line flag
            // on the view model.
            var chartMenu = new MenuItem[]
            {
                new MenuItem()
                {
                    Header = "Display X-Axis (Power) Grid Lines",
                    IsCheckable = true,
                },
                new MenuItem()
                {
                    Header = "Display Left Y-Axis (Temperature) Grid Lines",
                    IsCheckable = true,
                },
                new MenuItem()
                {
                    Header = "Display Right Y-Axis (Time to Threshold) Grid Lines",
                    IsCheckable = true,
                },
            };

            // TwoWay means clicking the item writes the flag back to the view model, and view
            // model changes update the check mark. Source is set explicitly, so the binding does
            // not depend on the menu item's own DataContext.
            chartMenu[0].SetBinding(MenuItem.IsCheckedProperty, new Binding("ShowXAxisGridLines")
            {
                Source = PowerEnvelopeResultsViewModel,
                Mode = BindingMode.TwoWay
            });
            chartMenu[1].SetBinding(MenuItem.IsCheckedProperty, new Binding("ShowPrimaryYAxisGridLines")
            {
                Source = PowerEnvelopeResultsViewModel,
                Mode = BindingMode.TwoWay
            });
            chartMenu[2].SetBinding(MenuItem.IsCheckedProperty, new Binding("ShowSecondaryYAxisGridLines")
            {
                Source = PowerEnvelopeResultsViewModel,
                Mode = BindingMode.TwoWay
            });
            menuContainer[MenuRegions.OPTIONS] = chartMenu;

            MenuContainer = menuContainer;
        }

        /// <summary>
        /// Reset to false in OnDataContextChanged for each new view model. It makes OnChartLoaded
        /// attach the series only once per view model and gates "Results" redraws of the
        /// annotation.
        /// </summary>
        private bool _chartLoadedDone = false;
        /// <summary>
        /// Owned by this view and assigned to Chart.Model. It is recreated on each non-null
        /// DataContext change and shared by every annotation and init method below.
        /// </summary>
        private PlotModel _PlotModel;

        private void OnChartLoaded(object sender, RoutedEventArgs e)
        {
            if(_chartLoadedDone)
            {
                return;
            }
            _chartLoadedDone = true;
            // Attaches the view model's ChartedSeriesCollection to the current plot model. The
            // one-time guard above keeps this from running twice for the same view model.
            ObservableSeriesAdapter.SetSeriesToPlotModel(_PlotModel, PowerEnvelopeResultsViewModel.ChartedSeriesCollection);

            AddNoResultsAnnotations();            
        }

        /// <summary>
        /// Clears every annotation on the model, including any region labels from
        /// DivideChartToRegions, and adds one text block. Example: BelowThreshold ["A","B"] and
        /// ZeroTimeTo ["C"] give "Below Threshold:\nA\nB\n\nZero Time-To:\nC". When both lists are
        /// null or empty, the text is empty but the annotation is still added.
        /// </summary>
        private void AddNoResultsAnnotations()
        {
            if (PowerEnvelopeResultsViewModel == null)
            {
                return;
            }
            _PlotModel.Annotations.Clear();

            string noResultsString = "";

            var belowThresholdStrings = PowerEnvelopeResultsViewModel.BelowThreshold;
            if (belowThresholdStrings != null && belowThresholdStrings.Count > 0)
            {
                noResultsString += "Below Threshold:";
                foreach (var str in belowThresholdStrings)
                {
                    noResultsString += "\n" + str;
                }
            }

            var zeroTimeToStrings = PowerEnvelopeResultsViewModel.ZeroTimeTo;
            if (zeroTimeToStrings != null && zeroTimeToStrings.Count > 0)
            {
                // The blank-line separator is added only when the below-threshold section already
                // wrote something, so a lone Zero Time-To section starts at the top.
                if (noResultsString != "")
                {
                    noResultsString += "\n\n";
                }
                noResultsString += "Zero Time-To:";
                foreach (var str in zeroTimeToStrings)
                {
                    noResultsString += "\n" + str;
                }
            }

            // The offset is one two-hundredth of the current X maximum. For example, a maximum of
            // 400 gives 2, and the same value is reused as the vertical offset below.
            double xMargin = (PowerEnvelopeResultsViewModel.CurrentXAxisMaximum)/200;

            // If the plot hasn't updated yet, we want to add a temporary margin to be based on the default X-axis minimum and maximum instead of current.
            double? currentYMinimum = PowerEnvelopeResultsViewModel.CurrentPrimaryYAxisMinimum;
            // With X minimum 0, X maximum 400 and a Y minimum of 10, the point is (2, 12). With no
            // Y minimum yet, it is (2, 3).
            var position = new DataPoint((PowerEnvelopeResultsViewModel.CurrentXAxisMinimum + xMargin), (currentYMinimum == null ? (1 + xMargin) : ((double)PowerEnvelopeResultsViewModel.CurrentPrimaryYAxisMinimum + xMargin)));
            // Left/Bottom alignment anchors the text's lower-left corner at the point, so the list
            // grows up and to the right from near the plot's lower-left corner.
            _PlotModel.Annotations.Add(new TextAnnotation()
            {
                Text = noResultsString,
                TextPosition = position,
                TextHorizontalAlignment = Intel.NORLAVEX.Common.PlotUtils.HorizontalAlignment.Left,
                TextVerticalAlignment = Intel.NORLAVEX.Common.PlotUtils.VerticalAlignment.Bottom
            });           
        }

        /// <summary>
        /// Axes go first and the legend second, on the model just created in OnDataContextChanged.
        /// InitAxes needs the view model to be non-null, which the caller has already checked.
        /// </summary>
        private void InitPlotModel()
        {
            InitAxes();

            InitLegend();
        }

        /// <summary>
        /// Create two region annotations to seperate the charted area into three regions:
        ///     Left: Sustained Operation (leftmost)
        ///     Mid: Skin-limited Operation (middle)
        ///     Right: SoC-limiited Operation (rightmost)
        /// If zero for any of the outputted results (not the results from the outputted results series), the boundary for that result will not be displayed
        /// </summary>
        private void DivideChartToRegions()
        {
            // Clearing first means repeated calls never stack region lines or labels. It also
            // removes the no-results text added by AddNoResultsAnnotations.
            _PlotModel.Annotations.Clear();

            var currentYMinimum = PowerEnvelopeResultsViewModel.CurrentPrimaryYAxisMinimum;

            // We need to stop if the minimum is not yet set (i.e. the graph is still loading)
            // Note that we haven't checked for the XAxis minimum and maximum, because that just means we will leave a spot of the graph without a label
            if (currentYMinimum == null)
            {
                return;
            }

            // We want to add a temporary margin to be based on the default X-axis minimum and maximum and default Y-axis minimum
            var XMargin = (PowerEnvelopeResultsViewModel.CurrentXAxisMaximum)/200;
            // Labels sit at the Y minimum with no vertical offset; only X is shifted by XMargin so
            // text clears each dashed line.
            var yValue = (double)PowerEnvelopeResultsViewModel.CurrentPrimaryYAxisMinimum;
            var x = (PowerEnvelopeResultsViewModel.CurrentXAxisMinimum);

            // First, mark the whole leftmost part of the region as Sustained Operation
            _PlotModel.Annotations.Add(new TextAnnotation()
            {
                Text = "Sustained\r\noperation",
                TextPosition = new DataPoint((x + XMargin), yValue),
                FontWeight = System.Windows.FontWeights.Bold,
                FontSize = 12,
                StrokeThickness = 0
            });

            // Second, if there is only one boundry its relative position is not important. It can be marked as Skin-limited Operation
            // It doesn't matter if it marks the second part or the thired part of the chart
            if (PowerEnvelopeResultsViewModel.Results.MaxSustainablePowerLevel > 0 &&
                    PowerEnvelopeResultsViewModel.Results.MaxSkinLimitedPowerLevel == 0)
            {
                // Example: sustainable level 30 and skin level 0 draw one dashed line at 30
                // labelled Skin-limited, and the final block below adds nothing.
                x = PowerEnvelopeResultsViewModel.Results.MaxSustainablePowerLevel;

                _PlotModel.Annotations.Add(new LineAnnotation()
                    {
                        Type = LineAnnotationType.Vertical,
                        LineStyle = LineStyle.Dash,
                        X = x,
                        Color = System.Windows.Media.Color.FromRgb(0,0,0),
                        StrokeThickness = 1.7
                    });

                _PlotModel.Annotations.Add(new TextAnnotation()
                {
                    Text = "Skin-limited\r\noperation",
                    TextPosition = new DataPoint(x + XMargin, yValue),
                    FontWeight = System.Windows.FontWeights.Bold,
                    FontSize = 12,
                    StrokeThickness = 0
                });
            }

            // Third, if there are two boundries we mark the one on the left side as Skin-limited Opereation
            // Cases of Sust = 0 and Skin != 0 are not plausible
            else if (PowerEnvelopeResultsViewModel.Results.MaxSustainablePowerLevel > 0 &&
                    PowerEnvelopeResultsViewModel.Results.MaxSkinLimitedPowerLevel > 0)
            {
                // This branch draws the same line and label as the one above; it differs only in
                // its condition. With sustainable 30 and skin 45, it marks 30 here, and the
                // independent block below marks 45 as SoC-limited, giving three labels in all.
                x = PowerEnvelopeResultsViewModel.Results.MaxSustainablePowerLevel;

                _PlotModel.Annotations.Add(new LineAnnotation()
                    {
                        Type = LineAnnotationType.Vertical,
                        LineStyle = LineStyle.Dash,
                        X = x,
                        Color = System.Windows.Media.Color.FromRgb(0, 0, 0),
                        StrokeThickness = 1.7
                    });

                _PlotModel.Annotations.Add(new TextAnnotation()
                    {
                        Text = "Skin-limited\r\noperation",
                        TextPosition = new DataPoint((x + XMargin), yValue),
                        FontWeight = System.Windows.FontWeights.Bold,
                        FontSize = 12,
                        StrokeThickness = 0
                    });
            }

            // Last, we mark the region after the last line as SoC-limited Operation
            // If the only boundry is on the right side, we mark it SoC-limited Operation as well
            if (PowerEnvelopeResultsViewModel.Results.MaxSkinLimitedPowerLevel > 0)
            {
                x = PowerEnvelopeResultsViewModel.Results.MaxSkinLimitedPowerLevel;

                _PlotModel.Annotations.Add(new LineAnnotation()
                    {
                        Type = LineAnnotationType.Vertical,
                        LineStyle = LineStyle.Dash,
                        X = x,
                        Color = System.Windows.Media.Color.FromRgb(0, 0, 0),
                        StrokeThickness = 1.7
                    });

                _PlotModel.Annotations.Add(new TextAnnotation()
                    {
                        Text = "SoC-limited\r\noperation",
                        TextPosition = new DataPoint((x + XMargin),yValue),
                        FontWeight = System.Windows.FontWeights.Bold,
                        FontSize = 12,
                        StrokeThickness = 0
                    });
            }
        }

        /// <summary>
        /// Places a horizontal legend inside the plot area at the top right, with a 1-pixel black
        /// border.
        /// </summary>
        private void InitLegend()
        {
            _PlotModel.IsLegendVisible = true;
            _PlotModel.LegendPlacement = LegendPlacement.Inside;
            _PlotModel.LegendOrientation = LegendOrientation.Horizontal;
            _PlotModel.LegendPosition = LegendPosition.RightTop;
            _PlotModel.LegendBorderThickness = 1;
            _PlotModel.LegendFontSize = 15;
            _PlotModel.LegendBorder = System.Windows.Media.Color.FromRgb(0, 0, 0);
        }

        /// <summary>
        /// Builds the logarithmic left axis and linear bottom axis. Each is tied to view model
        /// properties through a CustomBinding, which pairs a view model property name with an axis
        /// property name and an optional converter.
        /// </summary>
        private void InitAxes()
        {
            var axis = new LogarithmicAxis
                           {
                               Title = "Time to threshold (sec)",
                               Position = AxisPosition.Left,
                               TitleFontWeight = System.Windows.FontWeights.Bold,
                               AxisTitleDistance = 15,
                               Key = "PrimaryYAxis",
                               TitleFontSize = 15
                           };
            _PlotModel.Axes.Add(axis);
            // Maps the view model's primary Y limits onto the axis Minimum and Maximum, and its
            // grid-line flag onto MajorGridlineStyle through BoolToGridLineStyleConverter.
            var binding = new CustomBinding(PowerEnvelopeResultsViewModel, axis);
            binding.Properties = new PropertyBinding[]
            {                
                new PropertyBinding("CurrentPrimaryYAxisMinimum", "Minimum", null),
                new PropertyBinding("CurrentPrimaryYAxisMaximum", "Maximum", null),                
                new PropertyBinding("ShowPrimaryYAxisGridLines", "MajorGridlineStyle", new BoolToGridLineStyleConverter()),
            };
            var xaxis = new LinearAxis
                            {
                                Title = "Power (W)",
                                Position = AxisPosition.Bottom,
                                TitleFontWeight = System.Windows.FontWeights.Bold,
                                AxisTitleDistance = 15,
                                Key = "XAxis",
                                TitleFontSize = 15                                
                            };
            _PlotModel.Axes.Add(xaxis);
            // Works the same way for the bottom axis, using the X-axis limits and
            // ShowXAxisGridLines.
            var xbinding = new CustomBinding(PowerEnvelopeResultsViewModel, xaxis);
            xbinding.Properties = new PropertyBinding[]
            {
                new PropertyBinding("CurrentXAxisMinimum", "Minimum", null),
                new PropertyBinding("CurrentXAxisMaximum", "Maximum", null),                
                new PropertyBinding("ShowXAxisGridLines", "MajorGridlineStyle", new BoolToGridLineStyleConverter()),
            };
        }
    }
}
