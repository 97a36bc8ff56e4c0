// Stand-in for OxyPlot.Wpf (PlotView, PngExporter), which no registry serves. It holds the model and controller
// and lets the views compile and bind; it draws nothing.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;

[assembly: XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]

namespace OxyPlot.Wpf
{
    public class PlotView : Control
    {
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register("Model", typeof(PlotModel), typeof(PlotView), new PropertyMetadata(null));

        public PlotModel Model
        {
            get { return (PlotModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        public IPlotController Controller { get; set; }

        public void InvalidatePlot(bool updateData = true)
        {
            if (Model != null)
            {
                ((IPlotModel)Model).Update(updateData);
            }
        }
    }

    public static class PngExporter
    {
        /// <summary>Returns a bitmap of the requested size filled with the background colour.</summary>
        public static BitmapSource ExportToBitmap(IPlotModel model, int width, int height, OxyColor background, double resolution = 96)
        {
            var visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                dc.DrawRectangle(new SolidColorBrush(Color.FromArgb(background.A, background.R, background.G, background.B)), null, new Rect(0, 0, width, height));
            }
            var bitmap = new RenderTargetBitmap(width, height, resolution, resolution, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            return bitmap;
        }
    }
}
