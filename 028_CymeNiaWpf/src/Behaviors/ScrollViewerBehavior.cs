/*
 * Scrolls a ScrollViewer to the top when the bindable ScrollToTop property turns true. The change
 * callback runs only when the value actually changes, so a property left at true will not scroll
 * again until it is set to false and then back to true.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace CymeNia.Wpf.Behaviors
{
    public class ScrollViewerBehavior : Behavior<ScrollViewer>
    {
        public static readonly DependencyProperty ScrollToTopProperty = DependencyProperty.Register(
            nameof(ScrollToTop),
            typeof(bool),
            typeof(ScrollViewerBehavior),
            new PropertyMetadata(false, OnScrollToTopChanged));

        public bool ScrollToTop
        {
            get { return (bool)GetValue(ScrollToTopProperty); }
            set { SetValue(ScrollToTopProperty, value); }
        }

        private static void OnScrollToTopChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = (ScrollViewerBehavior) d;
            bool shouldScrollToTop = (bool) e.NewValue;

            if (shouldScrollToTop)
            {
                behavior.ScrollScrollViewerToTop();
            }
        }

        private void ScrollScrollViewerToTop()
        {
            // Before attachment AssociatedObject is null, so a true value set then is not applied
            // later.
            AssociatedObject?.ScrollToTop();
        }
    }
}
