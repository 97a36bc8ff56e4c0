/*
 * Plotting vocabulary shared between chart code and its adapter. Enums cover line styles, markers,
 * annotation lines, axis positions, alignment and legend layout. The axis, annotation and series
 * interfaces all raise PropertyChanged. IPlotAdapter turns a PlotModel into an object and maps
 * screen points to chart coordinates and to per-series values. The enums carry no behaviour, so
 * their meaning comes from whichever adapter reads them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Intel.NORLAVEX.Common.Utilities;

namespace Intel.NORLAVEX.Common.PlotUtils

{
    public enum LineStyle
    {
        Solid,
        Dash,
        Dot,
        DashDot,
        DashDashDot,
        DashDotDot,
        DashDashDotDot,
        LongDash,
        LongDashDot,
        LongDashDotDot,
        None,
        Undefined
    }

    public enum MarkerType
    {
        None,
        Circle,
        Square,
        Diamond,
        Triangle,
        Cross,
        Plus,
        Star,
        Custom
    }

    public enum LineAnnotationType
    {
        Horizontal,
        Vertical,
        LinearEquation
    }

    public enum AxisPosition
    {
        None,
        Left,
        Right,
        Top,
        Bottom, 
    }

    /// <summary>
    /// Because this enum and HorizontalAlignment are declared in this namespace, they take
    /// precedence here over the System.Windows types of the same names imported above. Code that
    /// imports both namespaces must qualify the name. Values run -1, 0, 1 from Top to Bottom.
    /// </summary>
    public enum VerticalAlignment
    {
        Top = -1,
        Middle = 0,
        Bottom = 1,
    }

    /// <summary>
    /// Values run -1, 0, 1 from Left to Right, mirroring VerticalAlignment.
    /// </summary>
    public enum HorizontalAlignment
    {
        Left = -1,
        Center = 0,
        Right = 1,
    }

    public enum LegendOrientation
    {
        Horizontal = 0,
        Vertical = 1
    }

    public enum LegendPlacement
    {
        Inside = 0,
        Outside = 1
    }

    /// <summary>
    /// Explicit values 0 to 11 fix each member's integer, so reordering the members does not change
    /// stored or cast values.
    /// </summary>
    public enum LegendPosition
    {
        TopLeft = 0,
        TopCenter = 1,
        TopRight = 2,
        BottomLeft = 3,
        BottomCenter = 4,
        BottomRight = 5,
        LeftTop = 6,
        LeftMiddle = 7,
        LeftBottom = 8,
        RightTop = 9,
        RightMiddle = 10,
        RightBottom = 11
    }


    /// <summary>
    /// Axis interface
    /// </summary>
    public interface IAxis : INotifyPropertyChanged
    {
      
        String Title { get; set; }
       
        AxisPosition Position { get; set; }
        
        double Minimum { get; set; }

        double Maximum { get; set; }

        FontWeight TitleFontWeight { get; set; }

        double TitlePosition { get; set; }

        double AxisTitleDistance { get; set; }

        String Key { get; set; }

        bool IsAxisVisible { get; set; }

        double TitleFontSize { get; set; }

        LineStyle MajorGridlineStyle { get; set; }
    }

    /// <summary>
    /// Chart annotation; the adapter listens to its changes to redraw.
    /// </summary>
    public interface IAnnotation : INotifyPropertyChanged
    {
    }

    /// <summary>
    /// Interface for web chart series
    /// </summary>
    public interface ISeries : INotifyPropertyChanged
    {

        String Title { get; set; }

        Color Color { get; set; }

        bool IsVisible { get; set; }

        /// <summary>
        /// Typed as a non-generic IEnumerable, so items reach the adapter untyped.
        /// </summary>
        System.Collections.IEnumerable ItemsSource { get; set; }

        String DataFieldX { get; set; }

        String DataFieldY { get; set; }

        String XAxisKey { get; set; }

        String YAxisKey { get; set; }
        
        /// <summary>
        /// The nullable return lets an implementation give no value for an X it cannot interpolate.
        /// </summary>
        double? GetInterpolatedYAtX(double x);
    }

    /// <summary>
    /// Interface for adapter that creates a PlotModel from array of ISeries
    /// </summary>
    public interface IPlotAdapter
    {
        /// <summary>
        /// Receives a PlotModel and returns an untyped object, which leaves the concrete result
        /// type to each implementation.
        /// </summary>
        object CreatePlotModel(PlotModel Model);
        /// <summary>
        /// Get series' Ys' at the screen point
        /// </summary>
        /// <param name="ScreenPoint"></param>
        /// <returns></returns>
        System.Collections.Generic.Dictionary<string, double> GetSeriesPositionsAt(System.Windows.Point ScreenPoint);

        /// <summary>
        /// Uses System.Windows.Point for both the screen input and the chart output.
        /// </summary>
        Point ScreenPointToChartPoint(Point screen_point);
    }
}
