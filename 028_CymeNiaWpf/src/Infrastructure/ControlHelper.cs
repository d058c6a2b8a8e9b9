/*
 * Two attached properties with no change callbacks: a CornerRadius that templates can bind for
 * rounded borders, and an IsDragging flag that is only stored for styles or code to read. Both
 * default to their type defaults, a zero radius and false.
 */
using System.Windows;

namespace CymeNia.Wpf.Infrastructure
{
    public static class ControlHelper
    {
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.RegisterAttached(
                "CornerRadius",
                typeof(CornerRadius),
                typeof(ControlHelper));

        public static void SetCornerRadius(UIElement element, CornerRadius value)
        {
            element.SetValue(CornerRadiusProperty, value);
        }

        public static CornerRadius GetCornerRadius(UIElement element)
        {
            return (CornerRadius)element.GetValue(CornerRadiusProperty);
        }
        
        public static readonly DependencyProperty IsDraggingProperty =
            DependencyProperty.RegisterAttached(
                "IsDragging",
                typeof(bool),
                typeof(ControlHelper));

        public static void SetIsDragging(UIElement element, bool value)
        {
            element.SetValue(IsDraggingProperty, value);
        }

        public static bool GetIsDragging(UIElement element)
        {
            return (bool)element.GetValue(IsDraggingProperty);
        }
    }
}
