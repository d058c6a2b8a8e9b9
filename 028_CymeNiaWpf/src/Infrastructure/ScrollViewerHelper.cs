/*
 * Attached HorizontalOffset property that scrolls a ScrollViewer to the given horizontal position
 * when the property is set or bound. ScrollViewer's own HorizontalOffset is read-only.
 */
using System.Windows;
using System.Windows.Controls;

namespace CymeNia.Wpf.Infrastructure
{
    public static class ScrollViewerHelper
    {
        public static readonly DependencyProperty HorizontalOffsetProperty =
            DependencyProperty.RegisterAttached(
                "HorizontalOffset",
                typeof(double),
                typeof(ScrollViewerHelper),
                new PropertyMetadata(HorizontalOffsetPropertyValueChangedCallback));

        private static void HorizontalOffsetPropertyValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The target must be a ScrollViewer. The callback runs only when the value changes, so
            // setting the same value again after the user has scrolled does not scroll back.
            var scrollViewer = (ScrollViewer)d;
            var newValue = (double)e.NewValue;
            scrollViewer.ScrollToHorizontalOffset(newValue);
        }
    }
}
