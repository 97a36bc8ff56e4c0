using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using Intel.NORLAVEX.Common.Extensions;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;

namespace Intel.NORLAVEX.TTC.Controls
{
    /// <summary>
    ///     Plots temperature data for a platform in color
    /// </summary>
    public partial class TemperaturePlot
    {
        #region Properties

        #region Public Properties

        #region TemperaturePoints

        /// <summary>
        ///     Backing property for TemperaturePoints
        /// </summary>
        public static readonly DependencyProperty TemperaturePointsProperty = DependencyProperty.Register(
            "TemperaturePoints", typeof (ObservableCollection<ITemperaturePoint>), typeof (TemperaturePlot),
            new PropertyMetadata(null, (o, args) => ((TemperaturePlot) o).OnTemperaturePointsChanged(args)));

        /// <summary>
        ///     The temperature points to be plotted
        /// </summary>
        public ObservableCollection<ITemperaturePoint> TemperaturePoints
        {
            get { return (ObservableCollection<ITemperaturePoint>) GetValue(TemperaturePointsProperty); }
            set { SetValue(TemperaturePointsProperty, value); }
        }

        #endregion

        #region MaximumTemperature

        /// <summary>
        ///     Backing property for MaximumTemperature
        /// </summary>
        public static readonly DependencyProperty MaximumTemperatureProperty = DependencyProperty.Register(
            "MaximumTemperature", typeof (double), typeof (TemperaturePlot), new PropertyMetadata(200.0, (o, args) => ((TemperaturePlot) o).Redraw()));

        /// <summary>
        ///     The ceiling temperature for determining gradient color
        /// </summary>
        public double MaximumTemperature
        {
            get { return (double) GetValue(MaximumTemperatureProperty); }
            set { SetValue(MaximumTemperatureProperty, value); }
        }

        #endregion

        #region MinimumTemperature

        /// <summary>
        ///     Backing property for MinimumTemperature
        /// </summary>
        public static readonly DependencyProperty MinimumTemperatureProperty = DependencyProperty.Register(
            "MinimumTemperature", typeof (double), typeof (TemperaturePlot), new PropertyMetadata(0.0, (o, args) => ((TemperaturePlot) o).Redraw()));

        /// <summary>
        ///     The floor temperature for determining gradient color
        /// </summary>
        public double MinimumTemperature
        {
            get { return (double) GetValue(MinimumTemperatureProperty); }
            set { SetValue(MinimumTemperatureProperty, value); }
        }

        #endregion

        #region MaximumColor

        /// <summary>
        ///     Backing property for MaximumColor
        /// </summary>
        public static readonly DependencyProperty MaximumColorProperty =
            DependencyProperty.Register("MaximumColor", typeof (System.Windows.Media.Color), typeof (TemperaturePlot),
                new PropertyMetadata(System.Windows.Media.Color.FromRgb(byte.MaxValue, 0, 0), (o, args) => ((TemperaturePlot) o).Redraw()));

        /// <summary>
        ///     The color associated with the maximum temperature, used to determine the temperature gradient
        /// </summary>
        public System.Windows.Media.Color MaximumColor
        {
            get { return (System.Windows.Media.Color) GetValue(MaximumColorProperty); }
            set { SetValue(MaximumColorProperty, value); }
        }

        #endregion

        #region MinimumColor

        /// <summary>
        ///     Backing property for MinimumColor
        /// </summary>
        public static readonly DependencyProperty MinimumColorProperty =
            DependencyProperty.Register("MinimumColor", typeof (System.Windows.Media.Color), typeof (TemperaturePlot),
                new PropertyMetadata(System.Windows.Media.Color.FromRgb(0, byte.MaxValue, 0), (o, args) => ((TemperaturePlot) o).Redraw()));

        /// <summary>
        ///     The color associated with the minimum temperature, used to determine the temperature gradient
        /// </summary>
        public System.Windows.Media.Color MinimumColor
        {
            get { return (System.Windows.Media.Color) GetValue(MinimumColorProperty); }
            set { SetValue(MinimumColorProperty, value); }
        }

        #endregion

        #region PlatformWidth

        /// <summary>
        ///     Backing property for PlatformWidth
        /// </summary>
        public static readonly DependencyProperty PlatformWidthProperty = DependencyProperty.Register(
            "PlatformWidth", typeof (double), typeof (TemperaturePlot), new PropertyMetadata(50.0, (o, args) => ((TemperaturePlot) o).SetCanvasSize()));

        /// <summary>
        ///     Actual platform width in mm
        /// </summary>
        public double PlatformWidth
        {
            get { return (double) GetValue(PlatformWidthProperty); }
            set { SetValue(PlatformWidthProperty, value); }
        }

        #endregion

        #region PlatformHeight

        /// <summary>
        ///     Backing property for PlatformHeight
        /// </summary>
        public static readonly DependencyProperty PlatformHeightProperty = DependencyProperty.Register(
            "PlatformHeight", typeof (double), typeof (TemperaturePlot), new PropertyMetadata(100.0, (o, args) => ((TemperaturePlot) o).SetCanvasSize()));

        /// <summary>
        ///     Actual platform height in mm
        /// </summary>
        public double PlatformHeight
        {
            get { return (double) GetValue(PlatformHeightProperty); }
            set { SetValue(PlatformHeightProperty, value); }
        }

        #endregion

        #region CanvasWidth

        /// <summary>
        ///     Backing property for CanvasWidth
        /// </summary>
        public static readonly DependencyProperty CanvasWidthProperty = DependencyProperty.Register(
            "CanvasWidth", typeof (double), typeof (TemperaturePlot), new PropertyMetadata(200.0));

        /// <summary>
        ///     Canvas Width
        /// </summary>
        public double CanvasWidth
        {
            get { return (double) GetValue(CanvasWidthProperty); }
            set { SetValue(CanvasWidthProperty, value); }
        }

        #endregion

        #region CanvasHeight

        /// <summary>
        ///     Backing property for CanvasHeight
        /// </summary>
        public static readonly DependencyProperty CanvasHeightProperty = DependencyProperty.Register(
            "CanvasHeight", typeof (double), typeof (TemperaturePlot), new PropertyMetadata(400.0));

        /// <summary>
        ///     Actual CanvasHeight in mm
        /// </summary>
        public double CanvasHeight
        {
            get { return (double) GetValue(CanvasHeightProperty); }
            set { SetValue(CanvasHeightProperty, value); }
        }

        #endregion

        #region WidthCount

        /// <summary>
        ///     Backing property for WidthCount
        /// </summary>
        public static readonly DependencyProperty WidthCountProperty = DependencyProperty.Register(
            "WidthCount", typeof (int), typeof (TemperaturePlot), new PropertyMetadata(9, (o, args) => ((TemperaturePlot) o).Redraw()));

        /// <summary>
        ///     Number of bocks along canvas width
        /// </summary>
        public int WidthCount
        {
            get { return (int) GetValue(WidthCountProperty); }
            set { SetValue(WidthCountProperty, value); }
        }

        #endregion

        #region HeightCount

        /// <summary>
        ///     Backing property for HeightCount
        /// </summary>
        public static readonly DependencyProperty HeightCountProperty = DependencyProperty.Register(
            "HeightCount", typeof (int), typeof (TemperaturePlot), new PropertyMetadata(10, (o, args) => ((TemperaturePlot) o).Redraw()));

        /// <summary>
        ///     Number of bocks along canvas height
        /// </summary>
        public int HeightCount
        {
            get { return (int) GetValue(HeightCountProperty); }
            set { SetValue(HeightCountProperty, value); }
        }

        #endregion

        #region DisplayTemperatureValues

        /// <summary>
        ///     Backing property for DisplayTemperatureValues
        /// </summary>
        public static readonly DependencyProperty DisplayTemperatureValuesProperty = DependencyProperty.Register(
            "DisplayTemperatureValues", typeof (bool), typeof (TemperaturePlot), new PropertyMetadata(false, (o, args) => ((TemperaturePlot) o).Redraw()));

        /// <summary>
        ///     Toggles displaying the temperature as text within each block
        /// </summary>
        public bool DisplayTemperatureValues
        {
            get { return (bool) GetValue(DisplayTemperatureValuesProperty); }
            set { SetValue(DisplayTemperatureValuesProperty, value); }
        }

        #endregion

        #endregion

        #endregion

        #region Constructors

        #region TemperaturePlot

        public TemperaturePlot()
        {
            InitializeComponent();
            Loaded += (sender, args) => Redraw();
        }

        #endregion

        #endregion

        #region Implementation

        #region Common

        /// <summary>
        ///     Sets Canvas Size dimensions in mm based on the relative size of the Canvas width and height
        /// </summary>
        private void SetCanvasSize()
        {
            // Only PlatformWidth and PlatformHeight run this; a later change to CanvasWidth alone
            // does not recompute CanvasHeight. With the defaults, 100 / 50 = 2, so CanvasHeight =
            // 200 * 2 = 400. A PlatformWidth of 0 gives an infinite ratio.
            double ratio = PlatformHeight/PlatformWidth;
            CanvasHeight = CanvasWidth*ratio;
            Redraw();
        }

        /// <summary>
        ///     Moves the collection-change subscription to the new collection and redraws
        /// </summary>
        private void OnTemperaturePointsChanged(DependencyPropertyChangedEventArgs args)
        {
            var oldPoints = args.OldValue as ObservableCollection<ITemperaturePoint>;
            if (oldPoints != null)
            {
                oldPoints.CollectionChanged -= OnTemperaturePointsCollectionChanged;
            }

            var newPoints = args.NewValue as ObservableCollection<ITemperaturePoint>;
            if (newPoints != null)
            {
                newPoints.CollectionChanged += OnTemperaturePointsCollectionChanged;
            }

            Redraw();
        }

        /// <summary>
        ///     Redraws when points are added to or removed from the collection
        /// </summary>
        private void OnTemperaturePointsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Redraw();
        }

        #endregion

        #region Drawing

        /// <summary>
        ///     Remove old points and redraw with new data
        /// </summary>
        private void Redraw()
        {
            // Property callbacks can fire before the visual tree is loaded. The Loaded handler in
            // the constructor covers that first draw. Replacing the collection or adding or
            // removing items in the same ObservableCollection triggers a redraw.
            if (!IsLoaded || TemperaturePoints == null)
            {
                return;
            }

            // The canvas is cleared before the empty check so that an empty collection removes the
            // blocks from the previous draw.
            _canvas.Children.Clear();

            if (TemperaturePoints.Count == 0)
            {
                return;
            }

            // Block size in canvas units. With the defaults this is 200 / 9 ≈ 22.2 wide and 400 /
            // 10 = 40 high.
            double rectangleWidth = CanvasWidth/WidthCount;
            double rectangleHeight = CanvasHeight/HeightCount;
            // Block size in platform mm. With the defaults this is 50 / 9 ≈ 5.56 mm wide and 100 /
            // 10 = 10 mm high.
            double spacingX = PlatformWidth/WidthCount;
            double spacingY = PlatformHeight/HeightCount;

            // Points with no temperature count as 0 here, so they can pull the coldest value down
            // to 0.
            double hottest = TemperaturePoints.Max(point => point.Temperature ?? 0);
            double coldest = TemperaturePoints.Min(point => point.Temperature ?? 0);

            TemperaturePoints.Apply(temperaturePoint =>
            {
                // The color must be set before DrawSkinPoint, because it casts
                // temperaturePoint.Color to build the brush.
                temperaturePoint.Color = GetSkinPointColor(temperaturePoint.Temperature ?? 0);
                DrawSkinPoint(temperaturePoint, rectangleWidth, rectangleHeight, spacingX, spacingY, hottest, coldest);
            });
        }

        #endregion

        #region Temperature Retrieval

        /// <summary>
        ///     Gets the color associated with the temperature, based on the MaximumColor,
        ///     MinimumColor, MaximumTemperature, and MinimumTemperature settings
        /// </summary>
        /// <param name="temperature">Temperature to use to find color</param>
        /// <returns>Color</returns>
        private System.Windows.Media.Color GetSkinPointColor(double temperature)
        {
            // If temperature is below minimum, return the color associated with it
            if (temperature <= MinimumTemperature)
            {
                // Because of the two early returns, MinimumTemperature equal to MaximumTemperature
                // never reaches the division by range. Every temperature is caught here or by the
                // next check.
                return MinimumColor;
            }

            // If temperature is over maximum, return the color associated with it
            if (temperature >= MaximumTemperature)
            {
                return MaximumColor;
            }

            // Determine what ratio the temperature between maximum and minimum
            // is cut off at maximum temperature
            double maximumDifference = Math.Min(temperature, MaximumTemperature);

            // Get the difference between the cut off temperature and the minimum
            double minimumDifference = maximumDifference - MinimumTemperature;

            // Get the overall difference between maximum and minimum
            double range = MaximumTemperature - MinimumTemperature;

            // Determine percentage the chosen difference is along the range
            double percentageOfRange = minimumDifference/range;

            // Determine the percentage of the maximum and minimum color based
            // on the logic that at 50% of the range, we will have the R of
            // the maximum and G of the minimum with a percentage of them based
            // on the overall percentage of the range
            double maximumColorPercentage = percentageOfRange >= .5 ? 1 : percentageOfRange*2;
            // At exactly 50% both colors are at full strength. Below 50% the maximum color fades
            // in; above 50% the minimum color fades out. For example, with a range of 0 to 200 and
            // the default red and green: 150 gives 0.75, so red is ×1 and green ×0.5, which is
            // roughly (255, 128, 0). A reading of 50 gives 0.25, so red is ×0.5 and green ×1.
            double minimumColorPercentage = percentageOfRange <= .5 ? 1 : (1 - percentageOfRange)*2;

            // Get multiplied colors for maximum and minimum
            System.Windows.Media.Color maximumMultipliedColor = System.Windows.Media.Color.Multiply(MaximumColor, (float) maximumColorPercentage);
            // Color.Add sums the two scaled colors channel by channel, so a channel shared by both
            // colors can be boosted toward full intensity near the midpoint.
            System.Windows.Media.Color minimumMultipliedColor = System.Windows.Media.Color.Multiply(MinimumColor, (float) minimumColorPercentage);

            // Get combined temperature gradient color
            System.Windows.Media.Color gradientColor = System.Windows.Media.Color.Add(maximumMultipliedColor, minimumMultipliedColor);

            return gradientColor;
        }

        #endregion

        #region Draw Platform

        /// <summary>
        ///     Draw the die point
        /// </summary>
        /// <param name="temperaturePoint">Temperature point to display</param>
        /// <param name="width">Width of block</param>
        /// <param name="height">Height of block</param>
        /// <param name="spacingX">Spacing on x-axis between points</param>
        /// <param name="spacingY">Spacing on y-axis between points</param>
        ///  <param name="hottest">Hottest temperature for platform</param>
        ///  <param name="coldest">Coldest temperature for platform</param>
        private void DrawSkinPoint(ITemperaturePoint temperaturePoint, double width, double height, double spacingX, double spacingY, double hottest, double coldest)
        {
            var point = new System.Windows.Controls.Border
            {
                Width = width,
                Height = height,
                Background = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color) temperaturePoint.Color),
                ToolTip = string.Format("{0} : {1:0.0}C", temperaturePoint.Name, temperaturePoint.Temperature)
            };

            // A point with a missing coordinate is placed in the first row or column.
            double xValue = temperaturePoint.XValue ?? 0;
            double yValue = temperaturePoint.YValue ?? 0;

            // Floor to the block so points within the same block group
            double left = (Math.Floor(xValue/spacingX))*spacingX*(CanvasWidth/PlatformWidth);
            double top = (Math.Floor(yValue/spacingY))*spacingY*(CanvasHeight/PlatformHeight);

            point.SetValue(System.Windows.Controls.Canvas.LeftProperty, left);
            point.SetValue(System.Windows.Controls.Canvas.TopProperty, top);

            _canvas.Children.Add(point);

            // Display temperature value in block if hottest or coldest and
            // DisplayTemperatureValues is true
            if (DisplayTemperatureValues == false || temperaturePoint.Temperature != hottest && temperaturePoint.Temperature != coldest)
            {
                return;
            }

            var temperatureText = new System.Windows.Controls.TextBlock
            {
                Text = string.Format("{0:0.0}C", temperaturePoint.Temperature),
                FontSize = 10,
                FontWeight = System.Windows.FontWeights.Bold,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            };

            // The text becomes the Border's single child, and the alignment centers it within the
            // block.
            point.Child = temperatureText;
        }

        #endregion

        #endregion
    }
}
