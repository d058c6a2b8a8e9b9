/*
 * Adorner that hosts one arbitrary UIElement as its only visual child and sizes it to cover the
 * element it adorns.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace CymeNia.Wpf.Infrastructure
{
    public class UiElementAdorner : Adorner
    {
        private readonly UIElement _uiElement;

        protected override int VisualChildrenCount => 1;

        public UiElementAdorner(UIElement adornedElement, UIElement uiElement) : base(adornedElement)
        {
            _uiElement = uiElement;
            // Adding the element as a visual child is what lets it render and take part in layout
            // with this adorner.
            AddVisualChild(_uiElement);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // The constraint is ignored. The child is measured to the adorned element's rendered
            // size, and that size is reported, so the overlay matches the element exactly.
            _uiElement.Measure(AdornedElement.RenderSize);
            return AdornedElement.RenderSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _uiElement.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            // The index is not checked, because there is only ever one child.
            return _uiElement;
        }
    }
}
