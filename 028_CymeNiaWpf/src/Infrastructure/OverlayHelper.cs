/*
 * One attached Style property, settable on any DependencyObject and defaulting to null; with no
 * change callback, it only stores the style for the templates or code that read it.
 */
using System.Windows;

namespace CymeNia.Wpf.Infrastructure
{
    public static class OverlayHelper
    {
        public static readonly DependencyProperty OverlayRectangleStyleProperty = DependencyProperty.RegisterAttached("OverlayRectangleStyle",
            typeof(Style),
            typeof(OverlayHelper),
            new PropertyMetadata(null));

        public static void SetOverlayRectangleStyle(DependencyObject element, Style value)
        {
            element.SetValue(OverlayRectangleStyleProperty, value);
        }

        public static Style GetOverlayRectangleStyle(DependencyObject element)
        {
            return (Style)element.GetValue(OverlayRectangleStyleProperty);
        }
    }
}
