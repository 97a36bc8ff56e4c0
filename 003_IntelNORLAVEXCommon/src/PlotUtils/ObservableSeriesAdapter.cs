/*
 * Mirrors an ObservableCollection of ObservableSeries into a PlotModel's Series collection so that
 * WPF bindings see a collection that stays in sync. SetSeriesToPlotModel builds the adapter, which
 * hands a factory to CollectionAdapter. The factory turns each source item into an OxyPlot line or
 * scatter series and links Title, DataSeries and AxisName through CustomBinding. Line series get
 * palette colors chosen against the series already in the model, and the rotation state for that
 * choice lives in the adapter instance.
 */
using System;
using System.Linq;
using OxyPlot;
using System.Collections.ObjectModel;
using Intel.NORLAVEX.Common.Models;
using OxyPlot.Series;
using Intel.NORLAVEX.Common.Utilities.Binding;
using Intel.NORLAVEX.Common.Utilities;
using System.Windows.Media;

namespace Intel.NORLAVEX.Common.PlotUtils
{
    public class ObservableSeriesAdapter
    {
        /// <summary>
        /// A fixed palette of seventeen colors, built once for each adapter.
        /// </summary>
        private Color[] _Pallete = GeneratePallete();

        private ObservableSeriesAdapter(PlotModel Model, ObservableCollection<ObservableSeries> Collection)
        {
            // For valid WPF binding, we need the PlotModel series to be an ObservableCollection
            // but also keep in sync with the source collection (more specifically the DataSeries).
            // So let's use an adapter to keep this data in sync
            new CollectionAdapter<ObservableSeries, ISeries>(Collection, Model.Series,
                (ObservableSeries source) => {
                    // The color is chosen against the series already in the model when this
                    // factory runs.
                    ISeries series = SeriesFactory(source, GetColorForNewSeries(Model.Series), Model);
                    return series;
                }
            );
        }

        /// <summary>
        /// Returns the first palette color that no existing series uses and resets the rotation.
        /// When all seventeen are taken, it cycles through the palette instead.
        /// </summary>
        private Color GetColorForNewSeries(ObservableCollection<ISeries> Series)
        {
            foreach (Color color in _Pallete)
                if (!Series.Any(series => series.Color == color))
                {
                    _NextColor = 0;
                    return color;
                }
            // The index advances before it is read, so after a reset the first reused color is
            // palette[1]. Later ones run through palette[16] and then wrap to palette[0].
            _NextColor = (_NextColor + 1) % _Pallete.Length;
            return _Pallete[_NextColor];
        }
        private int _NextColor = 0;

        private static ISeries SeriesFactory(ObservableSeries SourceItem, Color Color, PlotModel Model)
        {
            // Pie and any unknown type throw NotImplementedException, so the source collection may
            // hold only Line and Scatter items.
            switch (SourceItem.Type)
            {
                case ObservableSeriesType.Line:
                    return NewLineSeries(SourceItem, Color);
                case ObservableSeriesType.Scatter:
                    return NewScatterSeries(SourceItem);
                case ObservableSeriesType.Pie:
                default:
                    throw new NotImplementedException("Series type not implimented");
            }
        }

        private static ISeries NewScatterSeries(ObservableSeries SourceItem)
        {
            // DataFieldX and DataFieldY name the properties read from each item in ItemsSource.
            var series = new ScatterSeries
            {
                DataFieldX = "XValue",
                DataFieldY = "YValue",
            };
            // Maps Title to Title, DataSeries to ItemsSource and AxisName to YAxisKey. The binding
            // object itself is not stored here.
            new CustomBinding(SourceItem, series) {
                Properties = new PropertyBinding[] {
                    new PropertyBinding("Title"),
                    new PropertyBinding("DataSeries", "ItemsSource"),
                    new PropertyBinding("AxisName", "YAxisKey")
                }
            };
            // Every scatter series gets this fixed color, which is not in the palette, so scatter
            // series never block a palette color for line series.
            series.Color = Color.FromRgb(0, 0, 64);
            return series;
        }

        private static ISeries NewLineSeries(ObservableSeries SourceItem, Color Color)
        {
            var series = new LineSeries
            {
                DataFieldX = "XValue",
                DataFieldY = "YValue",
                Color = Color,
            };
            new CustomBinding(SourceItem, series) {
                Properties = new PropertyBinding[] {
                    new PropertyBinding("Title"),
                    new PropertyBinding("DataSeries", "ItemsSource"),
                    new PropertyBinding("AxisName", "YAxisKey")
                }
            };
            return series;
        }

        private static Color[] GeneratePallete()
        {
            return new Color[] {
                Color.FromRgb(128,0,0),
                Color.FromRgb(0,128,0),
                Color.FromRgb(0,0,128),
                Color.FromRgb(128,128,128),
                Color.FromRgb(255,0,0),
                Color.FromRgb(0,255,0),
                Color.FromRgb(0,0,255),
                Color.FromRgb(0,255,255),
                Color.FromRgb(255,0,255),
                Color.FromRgb(255,255,0),
                Color.FromRgb(0,128,128),
                Color.FromRgb(128,0,128),
                Color.FromRgb(128,128,0),
                Color.FromRgb(255,0,128),
                Color.FromRgb(0,255,128),
                Color.FromRgb(128,0,255),
                Color.FromRgb(0,128,255),
            };
        }

        /// <summary>
        /// The adapter instance is not returned, so the caller holds no reference to it.
        /// </summary>
        public static void SetSeriesToPlotModel(PlotModel Model, ObservableCollection<ObservableSeries> Collection)
        {
            new ObservableSeriesAdapter(Model, Collection);
        }
    }
}
