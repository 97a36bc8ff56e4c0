/*
 * Marks where a dropped item would land by drawing a 2-unit gray line along one edge of the
 * adorned item container. It adds itself to the given layer on construction and stays until
 * Detach. IsInFirstHalf can be changed afterward, but nothing in this class triggers a redraw when
 * it is.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Intel.NORLAVEX.Common.Views.DragDrop
{
    /// <summary>
    /// Draws the insertion line at the start (first half) or the end of the adorned item: a
    /// horizontal line for vertical lists, a vertical line otherwise.
    /// </summary>
    public class InsertionAdorner : Adorner
    {
        private static readonly Pen pen = new Pen(Brushes.Gray, 2);
        private readonly bool isSeparatorHorizontal;
        private readonly AdornerLayer adornerLayer;

        public bool IsInFirstHalf { get; set; }

        public InsertionAdorner(bool isSeparatorHorizontal, bool isInFirstHalf, UIElement adornedElement, AdornerLayer adornerLayer)
            : base(adornedElement)
        {
            this.isSeparatorHorizontal = isSeparatorHorizontal;
            this.IsInFirstHalf = isInFirstHalf;
            this.adornerLayer = adornerLayer;
            // Hit-testing is off so drag events pass through the line to the items beneath it.
            IsHitTestVisible = false;
            this.adornerLayer.Add(this);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // RenderSize is read at each render, so the line follows the item's current size.
            Size size = AdornedElement.RenderSize;
            Point start;
            Point end;
            if (this.isSeparatorHorizontal)
            {
                // For an item 200 wide and 30 high, the first half draws from (0,0) to (200,0),
                // along the top. Otherwise the line runs from (0,30) to (200,30), along the
                // bottom.
                double y = IsInFirstHalf ? 0 : size.Height;
                start = new Point(0, y);
                end = new Point(size.Width, y);
            }
            else
            {
                double x = IsInFirstHalf ? 0 : size.Width;
                start = new Point(x, 0);
                end = new Point(x, size.Height);
            }
            drawingContext.DrawLine(pen, start, end);
        }

        public void Detach()
        {
            this.adornerLayer.Remove(this);
        }
    }
}
