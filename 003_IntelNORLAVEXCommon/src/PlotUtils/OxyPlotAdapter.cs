/*
 * Mirrors a plot model that is independent of any chart library, with its series, axes and
 * annotations, into an OxyPlot.PlotModel for display. CreatePlotModel builds the OxyPlot model,
 * binds top-level properties by name through CustomBinding and the nested converters, and sets up
 * a CollectionAdapter for each child collection. Each adapter calls NewSeriesItem, NewAxisItem or
 * NewAnnotationItem to build the OxyPlot counterpart of an item, and those factories bind
 * properties in the same way. Collection or property changes on the source side call Invalidate on
 * the source model so a redraw follows. Both query methods read the OxyPlot model built by the
 * latest CreatePlotModel call, so that call must come first.
 */
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Intel.NORLAVEX.Common.Utilities.Binding;

namespace Intel.NORLAVEX.Common.PlotUtils
{
    public class OxyPlotAdapter : IPlotAdapter
    {
        /// <summary>
        /// OxyPlot model built by the latest CreatePlotModel call. Each call replaces it, and the
        /// query methods and factories work against whichever model is current.
        /// </summary>
        private OxyPlot.PlotModel OxyModel;
        /// <summary>
        /// Source model that the factories' change handlers invalidate. It is assigned only when a
        /// non-null model is passed, so a call with null leaves the previous value here while
        /// OxyModel becomes a fresh empty model.
        /// </summary>
        private PlotModel Model;

        #region TO OxyPlot

        /// <summary>
        /// Returns the OxyPlot model as object, so callers need no OxyPlot reference. With a null
        /// source it returns a blank model with a white plot area and no bindings or adapters.
        /// </summary>
        public object CreatePlotModel(PlotModel Model)
        {
            OxyModel = new OxyPlot.PlotModel { PlotAreaBackground = OxyPlot.OxyColor.FromRgb(255, 255, 255) };

            if (Model == null)
            {
                return OxyModel;
            }

            this.Model = Model;

            // Enum-typed and color properties go through converters because the source and OxyPlot
            // use different types for them. The plain entries copy values of matching types under
            // the same property name.
            var model_plot_binding = new CustomBinding(Model, OxyModel)
            {
                Properties = new[]
                {
                    new PropertyBinding("Title"),
                    new PropertyBinding("Subtitle"),
                    new PropertyBinding("IsLegendVisible"),
                    new PropertyBinding("LegendPlacement", "LegendPlacement", new LegendPlacementConverter()),
                    new PropertyBinding("LegendPosition", "LegendPosition", new LegendPositionConverter()),
                    new PropertyBinding("LegendOrientation", "LegendOrientation", new LegendOrientationConverter()),
                    new PropertyBinding("LegendBorderThickness"),
                    new PropertyBinding("LegendFontSize"),
                    new PropertyBinding("LegendBorder", "LegendBorder", new ColorToOxyColorConverter())
                }
            };

            // The adapter pairs the source series collection with OxyPlot's series list and builds
            // each target item with NewSeriesItem. An unsupported series type therefore throws out
            // of the adapter.
            var series_collection = new CollectionAdapter<ISeries, Series>(Model.Series,
                OxyModel.Series, NewSeriesItem);

            // Adding, removing or replacing a target item does not repaint on its own, so the
            // source model is invalidated to trigger a redraw.
            series_collection.TargetChanged += () => { Model.Invalidate(); };

            var axis_collection = new CollectionAdapter<IAxis, Axis>(Model.Axes,
                OxyModel.Axes, NewAxisItem);

            axis_collection.TargetChanged += () => { Model.Invalidate(); };

            var annotation_collection = new CollectionAdapter<IAnnotation, Annotation>(Model.Annotations,
                OxyModel.Annotations, NewAnnotationItem);

            annotation_collection.TargetChanged += () => { Model.Invalidate(); };

            return OxyModel;
        }

        #endregion
        #region Query

        /// <summary>
        /// Maps a screen X position to an interpolated Y value for each titled series, keyed by
        /// title. The screen Y is ignored. For example, if screen X maps to chart X 2.5 on a series
        /// titled "A", the result holds "A" mapped to A's Y interpolated at 2.5. Series with no
        /// interpolated value are left out. Before any model exists the result is empty.
        /// </summary>
        public Dictionary<string, double> GetSeriesPositionsAt(Point ScreenPoint)
        {
            var PositionsAtScreenPoint = new Dictionary<string, double>();

            if (OxyModel == null || OxyModel.Series == null)
            {
                return PositionsAtScreenPoint;
            }

            // Y is set to 0 because only the X part of the inverse transform is used below.
            var screen_point = new OxyPlot.ScreenPoint(ScreenPoint.X, 0);

            foreach (var series in OxyModel.Series)
            {
                // Series are paired by Title, and the first match wins. Only the first OxyPlot
                // series with a given Title is recorded, and series without a Title are left out.
                if (series.Title == null || PositionsAtScreenPoint.ContainsKey(series.Title))
                {
                    continue;
                }
                // The Y value comes from the source series, not from the OxyPlot one, so
                // interpolation follows the source series' own rules.
                var OriginalSeries = Model.Series.FirstOrDefault(x => x.Title == series.Title);
                if (OriginalSeries != null)
                {
                    var s = series as DataPointSeries;
                    // Only data-point series can be inverse-transformed. XAxis and YAxis stay
                    // unset until OxyPlot has attached axes to the series, so series that have not
                    // been laid out yet are skipped.
                    if (s != null && s.XAxis != null && s.YAxis != null)
                    {
                        // Each series uses its own axes, so series bound to different X axes
                        // through XAxisKey can map the same screen X to different chart X values.
                        var ChartPointX = s.InverseTransform(screen_point).X;
                        var InterpolatedPoint = OriginalSeries.GetInterpolatedYAtX(ChartPointX);
                        if (InterpolatedPoint.HasValue)
                        {
                            PositionsAtScreenPoint.Add(series.Title, InterpolatedPoint.Value);
                        }
                    }
                }
            }

            return PositionsAtScreenPoint;
        }

        /// <summary>
        /// Converts a screen position to chart coordinates using the model's default X and Y axes.
        /// It needs OxyModel to exist and its default axes to be set, which OxyPlot does when it
        /// updates the model.
        /// </summary>
        public Point ScreenPointToChartPoint(Point screen_point)
        {
            var p = OxyPlot.Axes.Axis.InverseTransform(
                new OxyPlot.ScreenPoint(screen_point.X, screen_point.Y), OxyModel.DefaultXAxis, OxyModel.DefaultYAxis);
            return new Point(p.X, p.Y);
        }

        #endregion
        #region Bindings etc

        #region PlotModel SERIES Bindings

        /// <summary>
        /// Chooses the OxyPlot series class from the runtime type of the source item. Any other
        /// type throws, so a new series kind needs a branch here and a matching NewSeries overload.
        /// </summary>
        Series NewSeriesItem(ISeries SourceItem)
        {
            if (SourceItem is LineSeries)
            {
                return NewSeries((LineSeries)SourceItem);
            }
            else if (SourceItem is ScatterSeries)
            {
                return NewSeries((ScatterSeries)SourceItem);
            }

            throw new Exception(@"Cannot create OxyPlot Series for type " + SourceItem.GetType());
        }

        /// <summary>
        /// Builds an OxyPlot line series and binds its look, its ItemsSource data fields and its
        /// axis keys. It also mirrors the source's ActualAddedPoints into the OxyPlot Points list,
        /// one OxyPlot.DataPoint per source point.
        /// </summary>
        Series NewSeries(LineSeries Series)
        {
            var oxyplot_series = new OxyPlot.Series.LineSeries();

            var series_binding = new CustomBinding(Series, oxyplot_series)
            {
                Properties = new[]
                {
                    new PropertyBinding("Title"),
                    new PropertyBinding("Color", "Color", new ColorToOxyColorConverter()),
                    new PropertyBinding("Dashes"),
                    new PropertyBinding("ItemsSource"),
                    new PropertyBinding("DataFieldX"),
                    new PropertyBinding("DataFieldY"),
                    new PropertyBinding("IsVisible"),
                    new PropertyBinding("XAxisKey"),
                    new PropertyBinding("YAxisKey")
                }
            };

            var points_collection = new CollectionAdapter<DataPoint, OxyPlot.DataPoint>(Series.ActualAddedPoints,
                oxyplot_series.Points, NewDataPoint);
            points_collection.TargetChanged += () => { Model.Invalidate(); };


            // Any property change on the source series invalidates the whole source model,
            // whichever property changed.
            Series.PropertyChanged += (sender, e) =>
            {
               //Tell the graphics to redraw.
               Model.Invalidate();
            };

            return oxyplot_series;
        }

        /// <summary>
        /// Same pattern as the line series, but it binds marker settings instead of Color and
        /// Dashes, and it mirrors ActualAddedPoints as ScatterPoint items.
        /// </summary>
        Series NewSeries(ScatterSeries Series)
        {
            var oxyplot_series = new OxyPlot.Series.ScatterSeries();

            var series_binding = new CustomBinding(Series, oxyplot_series)
            {
                Properties = new[]
                {
                    new PropertyBinding("Title"),
                    new PropertyBinding("ItemsSource"),
                    new PropertyBinding("DataFieldX"),
                    new PropertyBinding("DataFieldY"),
                    new PropertyBinding("IsVisible"),
                    new PropertyBinding("XAxisKey"),
                    new PropertyBinding("YAxisKey"),
                    new PropertyBinding("MarkerType", "MarkerType", new MarkerTypeConverter()),
                    new PropertyBinding("MarkerFill", "MarkerFill", new ColorToOxyColorConverter()),
                    new PropertyBinding("MarkerSize")
                }
            };

            var points_collection = new CollectionAdapter<DataPoint, ScatterPoint>(Series.ActualAddedPoints,
                oxyplot_series.Points, NewScatterPoint);
            points_collection.TargetChanged += () => { Model.Invalidate(); };

            Series.PropertyChanged += (sender, e) =>
            {
                //Tell the graphics to redraw.
                Model.Invalidate();
            };

            return oxyplot_series;
        }

        /// <summary>
        /// Copies only X and Y. The other ScatterPoint fields keep their constructor defaults.
        /// </summary>
        private ScatterPoint NewScatterPoint(DataPoint SourceItem)
        {
            return new ScatterPoint(SourceItem.X, SourceItem.Y);
        }

        /// <summary>
        /// Copies X and Y into the OxyPlot point type used by line series.
        /// </summary>
        private OxyPlot.DataPoint NewDataPoint(DataPoint SourceItem)
        {
            return new OxyPlot.DataPoint(SourceItem.X, SourceItem.Y);
        }

        #endregion
        #region PlotModel AXIS Bindings
        
        /// <summary>
        /// Chooses the OxyPlot axis class from the runtime type of the source axis. Any other type
        /// throws out of the axis adapter.
        /// </summary>
        Axis NewAxisItem(IAxis SourceItem)
        {
            if (SourceItem is LinearAxis)
            {
                return NewAxis((LinearAxis)SourceItem);
            }
            else if (SourceItem is LogarithmicAxis)
            {
                return NewAxis((LogarithmicAxis)SourceItem);
            }

            throw new Exception(@"Cannot create OxyPlot Axis for type " + SourceItem.GetType());
        }

        /// <summary>
        /// Builds an OxyPlot linear axis and binds the shared axis properties to it.
        /// </summary>
        Axis NewAxis(LinearAxis Axis)
        {
            var oxyplot_axis = new OxyPlot.Axes.LinearAxis();

            BindAxis(Axis, oxyplot_axis);

            return oxyplot_axis;
        }

        /// <summary>
        /// Builds an OxyPlot logarithmic axis and binds the shared axis properties to it.
        /// </summary>
        Axis NewAxis(LogarithmicAxis logarithmicAxis)
        {
            var oxyplot_axis = new OxyPlot.Axes.LogarithmicAxis();

            BindAxis(logarithmicAxis, oxyplot_axis);

            return oxyplot_axis;
        }

        /// <summary>
        /// Binds the properties common to both axis kinds. Key is the value that a series' XAxisKey
        /// or YAxisKey must match for OxyPlot to draw that series against this axis.
        /// </summary>
        void BindAxis(BasicAxis Axis, OxyPlot.Axes.Axis OxyPlotAxis)
        {
            var axis_binding = new CustomBinding(Axis, OxyPlotAxis)
            {
                Properties = new[]
                {
                    new PropertyBinding("Title"),
                    new PropertyBinding("Position", "Position", new AxisPositionConverter()),
                    new PropertyBinding("Minimum"),
                    new PropertyBinding("Maximum"),
                    new PropertyBinding("TitleFontWeight", "TitleFontWeight", new FontWeightConverter()),
                    new PropertyBinding("TitlePosition"),
                    new PropertyBinding("AxisTitleDistance"),
                    new PropertyBinding("Key"),
                    new PropertyBinding("IsAxisVisible"),
                    new PropertyBinding("TitleFontSize"),
                    new PropertyBinding("MajorGridlineStyle")
                }
            };

            // A source axis change invalidates the source model so the new range or style is
            // drawn.
            Axis.PropertyChanged += (sender, e) =>
            {
                //Tell the graphics to redraw.
                Model.Invalidate();
            };
        }


        #endregion
        #region PlotModel ANNOTATION Bindings

        /// <summary>
        /// Chooses the OxyPlot annotation class from the runtime type of the source item. Any other
        /// type throws out of the annotation adapter.
        /// </summary>
        Annotation NewAnnotationItem(IAnnotation SourceItem)
        {
            if (SourceItem is TextAnnotation)
            {
                return NewAnnotation((TextAnnotation)SourceItem);
            }
            else if (SourceItem is LineAnnotation)
            {
                return NewAnnotation((LineAnnotation)SourceItem);
            }

            throw new Exception(@"Cannot create OxyPlot Annotation for type " + SourceItem.GetType());
        }

        /// <summary>
        /// Builds an OxyPlot text annotation. TextPosition goes through DataPointConverter because
        /// the source and OxyPlot use different point types.
        /// </summary>
        Annotation NewAnnotation(TextAnnotation textAnnotation)
        {
            var oxyplot_annotation = new OxyPlot.Annotations.TextAnnotation();

            var annotation_binding = new CustomBinding(textAnnotation, oxyplot_annotation)
            {
                Properties = new[]
                {
                    new PropertyBinding("Text"),
                    new PropertyBinding("TextPosition", "TextPosition", new DataPointConverter()),
                    new PropertyBinding("FontWeight", "FontWeight", new FontWeightConverter()),
                    new PropertyBinding("FontSize"),
                    new PropertyBinding("StrokeThickness"),
                    new PropertyBinding("TextHorizontalAlignment", "TextHorizontalAlignment", new HorizontalAlignmentConverter()),
                    new PropertyBinding("TextVerticalAlignment", "TextVerticalAlignment", new VerticalAlignmentConverter())
                }
            };

            textAnnotation.PropertyChanged += (sender, e) =>
            {
                //Tell the graphics to redraw.
                Model.Invalidate();
            };

            return oxyplot_annotation;
        }

        /// <summary>
        /// Builds an OxyPlot line annotation. Type decides whether X or Y sets the line's position,
        /// and both are bound so switching Type needs no rebinding.
        /// </summary>
        Annotation NewAnnotation(LineAnnotation lineAnnotation)
        {
            var oxyplot_annotation = new OxyPlot.Annotations.LineAnnotation();

            var annotation_binding = new CustomBinding(lineAnnotation, oxyplot_annotation)
            {
                Properties = new[]
                {
                    new PropertyBinding("Type", "Type", new LineAnnotationTypeConverter()),
                    new PropertyBinding("LineStyle", "LineStyle", new LineStyleConverter()),
                    new PropertyBinding("X"),
                    new PropertyBinding("Y"),
                    new PropertyBinding("Color", "Color", new ColorToOxyColorConverter()),
                    new PropertyBinding("StrokeThickness")
                }
            };

            lineAnnotation.PropertyChanged += (sender, e) =>
            {
                //Tell the graphics to redraw.
                Model.Invalidate();
            };

            return oxyplot_annotation;
        }

        #endregion
        #endregion

        #region Converters

        /// <summary>
        /// Copies the alpha, red, green and blue channels one to one. For example, (A=255, R=0,
        /// G=128, B=255) becomes the same four values in the other type, so the round trip loses
        /// nothing.
        /// </summary>
        private class ColorToOxyColorConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var color = (Color)(value);
                var oxycolor = OxyPlot.OxyColor.FromArgb(color.A, color.R, color.G, color.B);
                return oxycolor;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var oxycolor = (OxyPlot.OxyColor)(value);
                var color = System.Windows.Media.Color.FromArgb(oxycolor.A, oxycolor.R, oxycolor.G, oxycolor.B);
                return color;
            }
        }

        /// <summary>
        /// Maps between matching enums by member name rather than numeric value. For example, a
        /// source value named Outside parses as the OxyPlot member named Outside. A name missing
        /// from the target enum makes Enum.Parse throw.
        /// </summary>
        private class LegendPlacementConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var placement = (LegendPlacement)(value);
                return Enum.Parse(typeof(OxyPlot.LegendPlacement), placement.ToString());
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var legend_placement = (OxyPlot.LegendPlacement)(value);
                return Enum.Parse(typeof(LegendPlacement), legend_placement.ToString());
            }
        }

        /// <summary>
        /// Converts LegendPosition by name in both directions, used for the model's LegendPosition
        /// binding.
        /// </summary>
        private class LegendPositionConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var placement = (LegendPosition)(value);
                return Enum.Parse(typeof(OxyPlot.LegendPosition), placement.ToString());
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var legend_placement = (OxyPlot.LegendPosition)(value);
                return Enum.Parse(typeof(LegendPosition), legend_placement.ToString());
            }
        }

        /// <summary>
        /// Converts LegendOrientation by name in both directions, used for the model's
        /// LegendOrientation binding.
        /// </summary>
        private class LegendOrientationConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var placement = (LegendOrientation)(value);
                return Enum.Parse(typeof(OxyPlot.LegendOrientation), placement.ToString());
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var legend_placement = (OxyPlot.LegendOrientation)(value);
                return Enum.Parse(typeof(LegendOrientation), legend_placement.ToString());
            }
        }

        /// <summary>
        /// Converts the axis Position by name. Both enums need the same member names for every
        /// position in use.
        /// </summary>
        private class AxisPositionConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var placement = (AxisPosition)(value);
                return Enum.Parse(typeof(OxyPlot.Axes.AxisPosition), placement.ToString());
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var placement = (OxyPlot.Axes.AxisPosition)(value);
                return Enum.Parse(typeof(AxisPosition), placement.ToString());
            }
        }

        /// <summary>
        /// Converts the scatter MarkerType by name, so every marker name used on the source side
        /// must also exist in OxyPlot.MarkerType.
        /// </summary>
        private class MarkerTypeConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var placement = (MarkerType)(value);
                return Enum.Parse(typeof(OxyPlot.MarkerType), placement.ToString());
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var placement = (OxyPlot.MarkerType)(value);
                return Enum.Parse(typeof(MarkerType), placement.ToString());
            }
        }

        /// <summary>
        /// Converts between the source DataPoint and OxyPlot.DataPoint by copying X and Y. It is
        /// used for a text annotation's TextPosition.
        /// </summary>
        private class DataPointConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var pt = (DataPoint)(value);
                return new OxyPlot.DataPoint(pt.X, pt.Y);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var pt = (OxyPlot.DataPoint)(value);
                return new DataPoint(pt.X, pt.Y);
            }
        }

        /// <summary>
        /// Converts the line annotation Type by name, for example a member named Horizontal to
        /// OxyPlot's member of the same name.
        /// </summary>
        private class LineAnnotationTypeConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var placement = (LineAnnotationType)(value);
                return Enum.Parse(typeof(OxyPlot.Annotations.LineAnnotationType), placement.ToString());
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var placement = (OxyPlot.Annotations.LineAnnotationType)(value);
                return Enum.Parse(typeof(LineAnnotationType), placement.ToString());
            }
        }

        /// <summary>
        /// Converts the line annotation's LineStyle by name in both directions.
        /// </summary>
        private class LineStyleConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var placement = (LineStyle)(value);
                return Enum.Parse(typeof(OxyPlot.LineStyle), placement.ToString());
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var placement = (OxyPlot.LineStyle)(value);
                return Enum.Parse(typeof(LineStyle), placement.ToString());
            }
        }

        /// <summary>
        /// Converts the WPF horizontal alignment to OxyPlot's enum by member name, so only names
        /// both enums share will convert.
        /// </summary>
        private class HorizontalAlignmentConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var placement = (HorizontalAlignment)(value);
                return Enum.Parse(typeof(OxyPlot.HorizontalAlignment), placement.ToString());
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var placement = (OxyPlot.HorizontalAlignment)(value);
                return Enum.Parse(typeof(HorizontalAlignment), placement.ToString());
            }
        }

        /// <summary>
        /// Converts the WPF vertical alignment to OxyPlot's enum by member name, so only names both
        /// enums share will convert.
        /// </summary>
        private class VerticalAlignmentConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var placement = (VerticalAlignment)(value);
                return Enum.Parse(typeof(OxyPlot.VerticalAlignment), placement.ToString());
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var placement = (OxyPlot.VerticalAlignment)(value);
                return Enum.Parse(typeof(VerticalAlignment), placement.ToString());
            }
        }

        /// <summary>
        /// Converts a WPF FontWeight to its OpenType weight number, for example Bold to 700.
        /// ConvertBack accepts any value that System.Convert.ToInt32 handles, and
        /// FontWeight.FromOpenTypeWeight throws for values outside 1 to 999.
        /// </summary>
        private class FontWeightConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return ((FontWeight) value).ToOpenTypeWeight();
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return FontWeight.FromOpenTypeWeight(System.Convert.ToInt32(value));
            }
        }

        #endregion
    }
}
