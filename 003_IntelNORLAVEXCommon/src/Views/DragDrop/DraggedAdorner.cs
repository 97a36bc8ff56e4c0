/*
 * Floats a copy of the dragged data over the adorned element. The constructor makes a
 * ContentPresenter the adorner's only visual child and adds the adorner to the given layer.
 * SetPosition stores an offset and asks the layer to update, which leads WPF to call
 * GetDesiredTransform, where the offset is applied. The adorner stays in the layer until Detach
 * removes it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Intel.NORLAVEX.Common.Views.DragDrop
{
    /// <summary>
    /// Shows the dragged data through a template, half transparent, at a position relative to the
    /// adorned element that SetPosition moves.
    /// </summary>
    public class DraggedAdorner : Adorner
    {
        private readonly ContentPresenter contentPresenter;
        private readonly AdornerLayer adornerLayer;
        private double left;
        private double top;

        public DraggedAdorner(object dragDropData, DataTemplate dragDropTemplate, UIElement adornedElement, AdornerLayer adornerLayer)
            : base(adornedElement)
        {
            this.adornerLayer = adornerLayer;
            this.contentPresenter = new ContentPresenter
            {
                Content = dragDropData,
                ContentTemplate = dragDropTemplate,
                Opacity = 0.7
            };
            // Registering the presenter as a visual child, together with VisualChildrenCount and
            // GetVisualChild, is what lets it be measured, arranged and drawn.
            AddVisualChild(this.contentPresenter);
            // With hit-testing off, mouse input during the drag goes to the elements underneath
            // instead of to the floating copy.
            IsHitTestVisible = false;
            this.adornerLayer.Add(this);
        }

        public void SetPosition(double left, double top)
        {
            this.left = left;
            this.top = top;
            // Update makes the layer ask again for the desired transform, so the new left and top
            // take effect.
            this.adornerLayer.Update(AdornedElement);
        }

        public void Detach()
        {
            this.adornerLayer.Remove(this);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            this.contentPresenter.Measure(constraint);
            return this.contentPresenter.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            this.contentPresenter.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            // The index is ignored because there is exactly one child.
            return this.contentPresenter;
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            var result = new GeneralTransformGroup();
            result.Children.Add(base.GetDesiredTransform(transform));
            // The translation is added after the base transform, so left and top are offsets from
            // the adorned element's top-left corner. For example, (10, 20) draws the content 10
            // right of and 20 below that corner.
            result.Children.Add(new TranslateTransform(this.left, this.top));
            return result;
        }
    }
}
