/*
 * Draws one side of a platform in millimetres: the layout image stretched to the platform size, a
 * black outline and a grey measuring grid. Every dependency property is registered through one
 * helper whose change callback redraws the whole canvas. Loaded triggers the first drawing,
 * because Redraw does nothing before the control is loaded.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace Intel.NORLAVEX.TTC.Controls
{
    /// <summary>
    ///     The skin-point grid of one side of a platform: the platform outline over its layout
    ///     image, the measuring grid (WidthCount x HeightCount cells of XInterval x YInterval mm from
    ///     XOffset, YOffset).
    /// </summary>
    public partial class SkinGrid
    {
        #region Properties

        public static readonly DependencyProperty LayoutImageUriProperty = Register("LayoutImageUri", typeof (Uri), null);
        public static readonly DependencyProperty PlatformWidthProperty = Register("PlatformWidth", typeof (double), 50.0);
        public static readonly DependencyProperty PlatformHeightProperty = Register("PlatformHeight", typeof (double), 100.0);
        public static readonly DependencyProperty XOffsetProperty = Register("XOffset", typeof (double), 0.0);
        public static readonly DependencyProperty YOffsetProperty = Register("YOffset", typeof (double), 0.0);
        public static readonly DependencyProperty XIntervalProperty = Register("XInterval", typeof (double), 0.0);
        public static readonly DependencyProperty YIntervalProperty = Register("YInterval", typeof (double), 0.0);
        public static readonly DependencyProperty WidthCountProperty = Register("WidthCount", typeof (int), 0);
        public static readonly DependencyProperty HeightCountProperty = Register("HeightCount", typeof (int), 0);

        public Uri LayoutImageUri
        {
            get { return (Uri) GetValue(LayoutImageUriProperty); }
            set { SetValue(LayoutImageUriProperty, value); }
        }

        /// <summary>
        ///     Platform size in mm
        /// </summary>
        public double PlatformWidth
        {
            get { return (double) GetValue(PlatformWidthProperty); }
            set { SetValue(PlatformWidthProperty, value); }
        }

        public double PlatformHeight
        {
            get { return (double) GetValue(PlatformHeightProperty); }
            set { SetValue(PlatformHeightProperty, value); }
        }

        public double XOffset
        {
            get { return (double) GetValue(XOffsetProperty); }
            set { SetValue(XOffsetProperty, value); }
        }

        public double YOffset
        {
            get { return (double) GetValue(YOffsetProperty); }
            set { SetValue(YOffsetProperty, value); }
        }

        public double XInterval
        {
            get { return (double) GetValue(XIntervalProperty); }
            set { SetValue(XIntervalProperty, value); }
        }

        public double YInterval
        {
            get { return (double) GetValue(YIntervalProperty); }
            set { SetValue(YIntervalProperty, value); }
        }

        public int WidthCount
        {
            get { return (int) GetValue(WidthCountProperty); }
            set { SetValue(WidthCountProperty, value); }
        }

        public int HeightCount
        {
            get { return (int) GetValue(HeightCountProperty); }
            set { SetValue(HeightCountProperty, value); }
        }

        private static DependencyProperty Register(string name, Type type, object defaultValue)
        {
            // Every property registered here redraws on change, so setting several properties
            // redraws once per property.
            return DependencyProperty.Register(name, type, typeof (SkinGrid), new PropertyMetadata(defaultValue, (o, args) => ((SkinGrid) o).Redraw()));
        }

        #endregion

        public SkinGrid()
        {
            InitializeComponent();
            // Changes made before loading are skipped by Redraw, so the first drawing is made here
            // once the control is loaded.
            Loaded += (sender, args) => Redraw();
        }

        /// <summary>
        ///     Draws in platform mm; the Viewbox scales the drawing to the control
        /// </summary>
        private void Redraw()
        {
            // Returning before Clear keeps the previous drawing while the control is unloaded or
            // the platform size is zero or negative.
            if (!IsLoaded || PlatformWidth <= 0 || PlatformHeight <= 0)
            {
                return;
            }

            _canvas.Children.Clear();
            _canvas.Width = _layoutImage.Width = PlatformWidth;
            _canvas.Height = _layoutImage.Height = PlatformHeight;
            // A new bitmap is made from the Uri on each redraw; a null Uri clears the image.
            _layoutImage.Source = LayoutImageUri != null ? new BitmapImage(LayoutImageUri) : null;

            // The outline sits on the platform edges and is drawn thicker than the grid lines.
            _canvas.Children.Add(new Rectangle {Width = PlatformWidth, Height = PlatformHeight, Stroke = Brushes.Black, StrokeThickness = 0.5});

            // Draws WidthCount + 1 vertical lines. With XOffset 5, XInterval 10 and WidthCount 3
            // they fall at x = 5, 15, 25 and 35, each running from YOffset to YOffset +
            // HeightCount * YInterval. A zero XInterval, the default, draws no vertical lines.
            for (int i = 0; i <= WidthCount && XInterval > 0; i++)
            {
                double x = XOffset + i*XInterval;
                _canvas.Children.Add(new Line {X1 = x, X2 = x, Y1 = YOffset, Y2 = YOffset + HeightCount*YInterval, Stroke = Brushes.Gray, StrokeThickness = 0.2});
            }
            // Horizontal lines follow the same rule, spanning XOffset to XOffset + WidthCount *
            // XInterval. A zero YInterval draws none.
            for (int j = 0; j <= HeightCount && YInterval > 0; j++)
            {
                double y = YOffset + j*YInterval;
                _canvas.Children.Add(new Line {X1 = XOffset, X2 = XOffset + WidthCount*XInterval, Y1 = y, Y2 = y, Stroke = Brushes.Gray, StrokeThickness = 0.2});
            }
        }
    }
}
